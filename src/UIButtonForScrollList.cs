/*
 * A scroll-list action button that saves each layer's local z the first time its state changes. On
 * each state change it gives the layers the new state uses their saved z, or z 2000 while the
 * button is hidden. It pushes unused layers to z 2000 and hides them, and OnDisable puts every
 * layer back at its saved z.
 */
using UnityEngine;

public class UIButtonForScrollList : UIActionBtn {
	/// <summary>
	/// One saved z per entry in layers. It stays null until the first real state change.
	/// </summary>
	float[] baseZList;

	protected override void OnEnable() {
		base.OnEnable();
	}
	
	protected override void OnDisable() {
		base.OnDisable();

		// Before any state change there are no saved values, so the layers are left where they
		// are.
		if(baseZList == null)
		    return;
		
		for(int i = 0; i < layers.Length; i++)
		{
			layers[i].transform.localPosition = new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y, baseZList[i]);
		}
	}
	
	public override void SetControlState(UIButton.CONTROL_STATE s, bool suppressTransitions)		// can force the button to be in a specific state
    {
   		// Returning before the capture means an unchanged state never records z values.
   		if (m_ctrlState == s)
            return;
		
		// The capture must run before any layer moves, or a z of 2000 could be saved as the base.
		if (baseZList == null)
		{
			baseZList = new float[layers.Length];
			for (int i = 0; i < layers.Length; i++)
			{			
	               baseZList[i] = layers[i].transform.localPosition.z;
			}		
		}

        // The state applies now unless alwaysFinishActiveTransition is set and the previous
        // transition is the first entry of transitions[2], or its second entry while still
        // running.
        if (!alwaysFinishActiveTransition || (prevTransition != transitions[2].list[0] && (prevTransition != transitions[2].list[1] || !prevTransition.IsRunning())))
        {
            int prev = (int)m_ctrlState;
            m_ctrlState = s;
            if (animations[(int)s].GetFrameCount() > 0)
            {
                SetState((int)s);
            }
            UseStateLabel((int)s);
			
            if (s == UIButton.CONTROL_STATE.DISABLED)
                m_controlIsEnabled = false;
            else
                m_controlIsEnabled = true;

            UpdateCollider();

            for(int i = 0; i < layers.Length; i++)
            {
                if (stateIndices[i, (int)s] != -1)
                {
					layers[i].transform.localPosition = !IsHidden() ? new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y, baseZList[i]) : new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y, 2000);
                    layers[i].Hide(IsHidden());
                    layers[i].SetState(stateIndices[i, (int)s]);
                }
                else
                {
					layers[i].transform.localPosition = new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y, 2000);
                    layers[i].Hide(true);
                }
            }
			
			if(prevTransition != null)
			{
              prevTransition.StopSafe();
			}

            StartTransition((int)s, prev, suppressTransitions);
        }
        else
        {
            // While that transition runs, the new state is queued instead of applied.
            QueueTransition((int)s, 2, suppressTransitions);
        }
    }
}
