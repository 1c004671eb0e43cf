/*
 * Copies the width and height of the parent widget to the target widget once, in Start; parent
 * defaults to the UIWidget on the target's parent transform.
 */
using UnityEngine;

// 让一个Widget的大小永远等于父亲Widget
[RequireComponent(typeof(UIWidget))]
public class FitParentWidget : MonoBehaviour
{
	/// 父亲Widget
	public UIWidget parent;

	/// 需要等于父亲Widget的目标widget
	public UIWidget target;
	
	private void Start()
	{
		if(target == null){
			target = GetComponent<UIWidget>();
		}
	
		if(parent == null){
			parent = target.transform.parent.GetComponent<UIWidget>();
		}

		if(target.width != parent.width){
			target.width = parent.width;
		}

		if(target.height != parent.height){
			target.height = parent.height;
		}
	}
}
