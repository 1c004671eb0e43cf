/*
 * Anchors this object's NGUI UIRect to a reference object's transform, using a relative position
 * and a pixel offset for each side. The reference is the root field if set, else the parent
 * transform for PARENT behavior, else the UIManager root object for this layer. ROOT behavior
 * applies in Awake, and only while enabled; PARENT applies in Start; realtime repeats the same
 * call every Update.
 */
using UnityEngine;

public class AnchorRoot : MonoBehaviour {
	public enum BEHAVIOR{
		ROOT,
		PARENT
	}

	public GameObject root;

	/// <summary>
	/// These are relative positions on the reference: 0 is its left or bottom edge and 1 its right
	/// or top edge. A negative value leaves that side's anchor unchanged, so the defaults 0, 1, 0,
	/// 1 with zero offsets stretch over the whole reference.
	/// </summary>
	public float left = 0;
	public float right = 1;
	public float bottom = 0;
	public float top = 1;

	public float leftOffset = 0;
	public float rightOffset = 0;
	public float bottomOffset = 0;
	public float topOffset = 0;

	public bool realtime;

	public BEHAVIOR behavior;

	// Use this for initialization
	void Awake () {
	  if(enabled && behavior == BEHAVIOR.ROOT){
	  ApplyChange();
	  }
	}
	
	// Use this for initialization
	void Start () {
	  if(behavior == BEHAVIOR.PARENT){
	  ApplyChange();
	  }
	}

	[ContextMenu("ApplyChange")]
	public void ApplyChange(){
		GameObject relativeObj = root;

		if(relativeObj == null){
			switch(behavior){
			case BEHAVIOR.ROOT:
				break;
			case BEHAVIOR.PARENT:
				if(transform.parent != null){
					relativeObj = transform.parent.gameObject;
				}
				break;
			default:
				break;
			}
		}

		if(relativeObj == null){
			relativeObj = Singleton<UIManager>.Instance.GetRootObj(gameObject.layer);
		}

		UIRect rect = GetComponent<UIRect>();		
		if(relativeObj != null && rect != null){
			var t = relativeObj.transform;
			rect.leftAnchor.target = t;
			rect.rightAnchor.target = t;
			rect.topAnchor.target = t;
			rect.bottomAnchor.target = t;

			if(left >= 0){
				rect.leftAnchor.Set(left, leftOffset);
			}
			if(right >= 0){
				rect.rightAnchor.Set(right, rightOffset);
			}
			if(bottom >= 0){
				rect.bottomAnchor.Set(bottom, bottomOffset);
			}
			if(top >= 0){
				rect.topAnchor.Set(top, topOffset);
			}
		}    	
	}

	void Update(){
		if(realtime){
			ApplyChange();
		}
	}
}
