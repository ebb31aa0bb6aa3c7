using UnityEngine;
using System.Collections;

[AddComponentMenu("PL/UI/Render On UI Depth Helper")]
public class PLRenderOnUIDepthHelper : MonoBehaviour {
	/// <summary>
	/// With ForceSetQueue, or when no parent UIPanel or draw calls are found, DepthOffset is the
	/// whole render queue; otherwise it is added to the panel's highest draw call queue.
	/// </summary>
	[SerializeField] public int DepthOffset;
	[SerializeField] public bool ForceSetQueue = false;
	Renderer mRenderer = null;
	
	void OnEnable () {
		mRenderer = GetComponent<Renderer>();
		
		if(ForceSetQueue)
			mRenderer.material.renderQueue = DepthOffset;
		else
			StartCoroutine(ResetDepth());
	}
	
	IEnumerator ResetDepth ()
	{
		// The queue is read only after three end-of-frame waits, so it uses draw call queues as
		// they stand then.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		if(mRenderer == null)
			yield break;
		
		if(GetComponent<Renderer>() && GetComponent<Renderer>().material && GetComponentInParent<UIPanel>())
		{
			// Starting at int.MinValue lets any draw call raise it; queues 3000 and 3002 with
			// offset 1 give 3003.
			int lastDepth = int.MinValue;
			System.Collections.Generic.List<UIDrawCall> drawCalls = GetComponentInParent<UIPanel>().drawCalls;
			
			if(drawCalls.Count == 0)
			{
				GetComponent<Renderer>().material.renderQueue = DepthOffset;
				yield break;
			}
			
			for(int i = 0; i < drawCalls.Count; ++i)
			{
				if(lastDepth < drawCalls[i].finalRenderQueue)
					lastDepth = drawCalls[i].finalRenderQueue;
			}
			
			mRenderer.material.renderQueue = lastDepth+DepthOffset;
		}
		else
		{
			// Missing renderer, material or parent UIPanel falls back to DepthOffset alone.
			mRenderer.material.renderQueue = DepthOffset;
		}
	}
}
