using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows queued popups one at a time. The head stays queued while it is on screen and is dequeued
/// only when PopupRemoved fires.
/// </summary>
public class PopupQueue : MonoBehaviour
{
	public struct Popup
	{
	    public MonoBehaviour scriptWithMethodToInvoke;
	    public string methodName;
		public object args;
		
	    public Popup(MonoBehaviour script, string displayMethod, object paramArgs = null)
	    {
	        this.scriptWithMethodToInvoke = script;
	        this.methodName = displayMethod;
			this.args = paramArgs;
	    }
	}
	
	public delegate void PopupEventHandler();
    public static event PopupEventHandler PopupRemoved;
	
	public static Queue<Popup> popupQueue = new Queue<Popup>();
	
	private static bool _showingPopup = false;
	
	/// <summary>
	/// Whatever closes a popup must call this, or the queue never advances.
	/// </summary>
	public static void FireEventPopupRemoved() {
        if (PopupRemoved != null) {
            PopupRemoved();
        }
    }
	
	public static bool showingPopup {
		get { return _showingPopup; }
	}
	
	public static void addToQueue(MonoBehaviour script, string displayMethod, object args = null){
		// Requests made while in game are dropped, not deferred.
		if( F84SkillzManager.instance.inGame )
		{
			return;
		}
		Debug.Log("Added to queue: " + displayMethod + ". There are " + popupQueue.Count + " other popups in the queue");
		//Put the new popup in the queue.
		popupQueue.Enqueue( new Popup(script, displayMethod, args) );
		
		//If the number of popups in the queue is only one, it means we just added the first popup to a previously emptry queue. Display it.
		if(popupQueue.Count == 1){
			// A count of one means the queue was empty, so a popup that is already visible is
			// never interrupted.
			displayNextPopup();
		}
	}
	
	private static void displayNextPopup() {
		if(popupQueue.Count == 0){
			return;
		}
		
		// onPopupRemoved unsubscribes before showing the next popup, so at most one subscription
		// exists.
		_showingPopup = true;
		
		//Listen for the popup to be removed.
		PopupRemoved += onPopupRemoved;
		
		//Get the next popup that was in the queue. Don't dequeue it until the popup is closed.
		Popup currentPopupInQueue = popupQueue.Peek();

		//Call the popup's method responsibly for displaying it.
		currentPopupInQueue.scriptWithMethodToInvoke.SendMessage(currentPopupInQueue.methodName, currentPopupInQueue.args);	
    }
	
	private static void onPopupRemoved() {
		//Stop listening for the popup to be removed.
		PopupRemoved -= onPopupRemoved;
		
		//Remove the popup from the queue.
		if(popupQueue.Count > 0){
			popupQueue.Dequeue();
		}
		
		_showingPopup = false;
		Debug.Log("Popup removed. Num popups left: " + popupQueue.Count);
		if(popupQueue.Count > 0){
			displayNextPopup();
		}
		
	}
	
	public static void clearQueue(){
		popupQueue.Clear();
		// After unsubscribing, a later FireEventPopupRemoved neither dequeues nor shows anything.
		PopupRemoved -= onPopupRemoved;
		_showingPopup = false;
	}
}
