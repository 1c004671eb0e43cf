/*
 * In Start, anchors the four sides of the target widget to the edges of a reference, either the
 * UIManager root for this layer or a parent widget, and applies the anchors at once. With once
 * set, the anchor targets are cleared afterward, so the size is kept without further tracking.
 * IsComplete turns true when Start ends, also when no reference was found.
 */
using UnityEngine;
using Veltetor.CSAGA;

/// <summary>
/// Target widget is scaled to math the screen/parent size. Useful for backgrounds.
/// </summary>
public class FitParent : MonoBehaviour
{
	public enum BEHAVIOR{
		ROOT,
		WIDGET
	}

	public BEHAVIOR behavior;

	public UIWidget parent;
	public UIWidget target;
	public bool once;	// 是否只进行一次缩放

	public bool IsComplete{
		get;
		private set;
	}
	
	private void Start()
	{
		if(target == null){
			target = GetComponent<UIWidget>();
		}

		if(parent == null && behavior == BEHAVIOR.WIDGET){
			parent = target.transform.parent.GetComponent<UIWidget>();
		}
		
		Transform parentT = null;
		
		switch(behavior){
		case BEHAVIOR.ROOT:{
			parentT = Singleton<UIManager>.Instance.GetRootObj(gameObject.layer).transform;
		}			
		break;
		
		case BEHAVIOR.WIDGET:
		default:
			if(parent != null){
				parentT = parent.transform;
			}
			break;
		}

		if(parentT == null){
			IsComplete = true;
			return;
		}

		target.leftAnchor.target = parentT;
		target.rightAnchor.target = parentT;
		target.topAnchor.target = parentT;
		target.bottomAnchor.target = parentT;
		
		// Relative positions 0 and 1 with zero offsets make the target exactly cover the
		// reference.
		target.leftAnchor.Set(0f, 0);
		target.rightAnchor.Set(1f, 0);
		target.bottomAnchor.Set(0f, 0);
		target.topAnchor.Set(1f, 0);
		
		target.ResetAndUpdateAnchors();
		
		if(once){
			target.leftAnchor.target = null;
			target.rightAnchor.target = null;
			target.topAnchor.target = null;
			target.bottomAnchor.target = null;
		}

		IsComplete = true;
	}
}
