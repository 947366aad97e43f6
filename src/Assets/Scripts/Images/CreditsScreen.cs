using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class CreditsTitle
{
	public string name;
	public List<CreditsEntry> creditsEntries = new List<CreditsEntry>();
}

public class CreditsEntry
{
	public string name;
}

public class CreditsScreen : MonoBehaviour 
{	
	public TextAsset creditsInfoXml;
	public GameObject titleGameObject;
	public GameObject entryGameObject;
	public GameObject scroller;
	public GameObject lastCredit;
	
	List<CreditsTitle> creditsTitles = new List<CreditsTitle>();
	
	private const float TitleSpacing = 2.5f;
	private const float EntrySpacing = 1f;
	private const float ScrollSpeed = 2f;
	private const float ScrollStartY = -10f;
	private const float LastCreditRestartY = 11f;
	
	/// <summary>
    /// Initialization
    /// </summary>
	void Start()
	{	
		// Grab all credits info from the XML
		GetCreditsInfoFromXml();
		
		// Build the credits screen
		ConstructCredits();
	}
	
	/// <summary>
    /// Called right when the screen is opened
    /// </summary>
	void OnEnable()
	{
		// Restarts the scroll every time the screen is shown, not just the first time.
		scroller.transform.localPosition = new Vector3(scroller.transform.localPosition.x, ScrollStartY, scroller.transform.localPosition.z);
	}
	
	/// <summary>
    /// Per frame logic
    /// </summary>
	void Update()
	{
		// Scroll the credits up
		scroller.transform.Translate(new Vector3(0, ScrollSpeed*Time.deltaTime, 0));
		
		// Back to square one
		if(lastCredit.transform.position.y > LastCreditRestartY)
		{
			scroller.transform.localPosition = new Vector3(scroller.transform.localPosition.x, ScrollStartY, scroller.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Get credit info from XML
    /// </summary>
	void GetCreditsInfoFromXml() 
	{
		byte[] currentData = creditsInfoXml.bytes;
		string currentDataStr = System.Text.Encoding.UTF8.GetString(currentData);
		
		XmlReader reader = XmlReader.Create(new StringReader(currentDataStr));
		
        while (reader.Read()) 
		{
            if(reader.NodeType == XmlNodeType.Element) 
			{	
	            if(reader.LocalName == "title")  
				{
					CreditsTitle title = new CreditsTitle();
					// GetAttribute gives null when the attribute is absent, and that null becomes
					// the shown text.
					title.name = reader.GetAttribute("value");
					
					Debug.Log(title.name);
					
					// Reads only the entry children of this title; the do/while walks their
					// siblings and stops at the title's end.
					if (reader.ReadToDescendant("entry"))
					{
						do
						{
							CreditsEntry entry = new CreditsEntry();
							entry.name = reader.GetAttribute("name");
							
							Debug.Log(entry.name);
					
							title.creditsEntries.Add(entry);
						}
						while (reader.ReadToNextSibling("entry"));
					}
					
					creditsTitles.Add(title);
				}				
			}
		}
	}
	
	/// <summary>
	/// Build the credits screen
    /// </summary>
	void ConstructCredits()
	{
		float currentTitleVerticalPos = 0;
		
		// Go through each title
		for(int i=0; i<creditsTitles.Count; i++)
		{
			// Current title section
			CreditsTitle currentTitle = creditsTitles[i];
			
			// Create gameObject clone
			GameObject titleGameObjectClone = (GameObject)Instantiate(titleGameObject);
			titleGameObjectClone.transform.parent = scroller.transform;
			// Set after parenting so the offset is relative to the scroller.
			titleGameObjectClone.transform.localPosition = new Vector3(0, -currentTitleVerticalPos, 0);
			
			// Set title text string
			SpriteText titleText = titleGameObjectClone.GetComponent<SpriteText>();
			titleText.Text = currentTitle.name;
			
			// Go through each title's credit entries
			for(int j=0; j<currentTitle.creditsEntries.Count; j++)
			{
				// Increment height per entry
				currentTitleVerticalPos += EntrySpacing;
				
				// Current credits entry
				CreditsEntry currentEntry = currentTitle.creditsEntries[j];
				
				// Create gameObject clone
				GameObject entryGameObjectClone = (GameObject)Instantiate(entryGameObject);
				entryGameObjectClone.transform.parent = scroller.transform;
				entryGameObjectClone.transform.localPosition = new Vector3(0, -currentTitleVerticalPos, 0);
				
				// Set entry text string
				SpriteText entryText = entryGameObjectClone.GetComponent<SpriteText>();
				entryText.Text = currentEntry.name;
				
				// Last credit to be shown
				lastCredit = entryGameObjectClone;
			}
			
			// Spacing at the end of a title
			currentTitleVerticalPos += TitleSpacing;
		}		
	}
	
	/// <summary>
	/// Callback for clicking on the credits screen
    /// </summary>
	void OnCreditsScreenClicked()
	{
		FacebookManager.Instance.HideCreditsScreen();
	}
}
