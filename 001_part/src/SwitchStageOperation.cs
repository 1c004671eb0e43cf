/*
 * Runs stage changes as chains of small operations: a switch builds a LiveOperationQueue of
 * transition, hide, destroy, scene-load, create and show steps. Each operation signals its end
 * through OperationComplete, and several poll a condition in a coroutine before doing so. A
 * StageContext describes one stage and owns the stack of StageObjects built for it. Appended
 * stages are pushed onto the stack of the context they are appended to, and
 * RemoveAppendStageOperation pops them off again, optionally switching to a replacement under the
 * same transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Veltetor;

/// <summary>
/// Describes one stage and holds the StageObjects created for it; the top of Objs is the object
/// shown last.
/// </summary>
public class StageContext {
    public StageID ID;
    public StageID Parent;
    public string Scene;
    public string Prefrab;
    public bool IsAppend;
    public bool UseTransition;
    public HideType HideType;

    public List<Veltetor.CSAGA.ConstData.Tutorial> Tutorials;

    public Stack<StageObject> Objs = new Stack<StageObject>();

    /// <summary>
    /// Shared sentinel for "no stage"; IsEmpty compares by reference, so a separately built blank
    /// context is not empty.
    /// </summary>
    static public StageContext Empty = new StageContext();

    /// <summary>
    /// Returns null rather than throwing when nothing has been created yet.
    /// </summary>
    public StageObject Current      { get { return Objs.Count > 0 ? Objs.Peek() : null; } }
    public bool IsValid             { get { return ID != StageID.None; } }
    public bool IsEmpty             { get { return this == StageContext.Empty; } }
}

class SwitchStagePrepareOperation : OperationBase {

    public StageContext Current;

    public SwitchStagePrepareOperation() {}

    /// <summary>
    /// Finishes at once when there is no stage object or script, or when SwitchPrepare already
    /// returns true; otherwise it waits for that.
    /// </summary>
    public override void Execute() {
        if (Current.IsEmpty || Current.Current == null || Current.Current.stage == null || Current.Current.stage.SwitchPrepare()) {
            OperationComplete();
            return;
        }

        Coroutine.Start(WaitFor());
    }

    IEnumerator WaitFor() {
         // Polls every 0.1 seconds, so SwitchPrepare may be called many times and must be safe to
         // repeat.
         while(!Current.Current.stage.SwitchPrepare()) {
            yield return new WaitForSeconds(0.1f);
        }
        
        OperationComplete();
    }
}

class SwitchStageOperation : OperationBase {
	
    public StageID StageID;
    public bool IsTransitionExists;

    LiveOperationQueue opQueue;

    StageContext current;
    StageContext next;
    bool isRecursive = false;

    public SwitchStageOperation() {}

    /// <summary>
    /// When Prepare returns true, completion comes later from EndPoint, which is queued last; only
    /// an early exit completes here.
    /// </summary>
    public override void Execute() {
        if(!Prepare()) {
            OperationComplete();
        }
    }

	bool Prepare() {
        // An unavailable stage shows a message and aborts, and so do an empty context and a switch
        // to the stage already current.
        if (!StageManager.Instance.IsAvailable(StageID)) {
            MessageBox.Show(SystemTextID.StageNotAvailable);

            return false;
        }
		
		next = StageManager.Instance.GetStage(StageID);

        if (next.IsEmpty) {
            return false;
        }
		
		current = StageManager.Instance.Current;
        if (current == next) {
            return false;
        }
		
        opQueue = new LiveOperationQueue();
        bool isTransition = false;
		// A non-append stage replaces the current one: it destroys the old stage, loading the new
		// scene if it differs, and then becomes the context that later steps create into and show.
		if (!next.IsAppend) {
			if (Application.loadedLevelName != next.Scene) {
                // A fade is started here only when no caller already opened one and no preloading
                // is running.
                if (!Context.Instance.IsPreloading && !IsTransitionExists) {
                    opQueue.Enqueue(new BeginTransitionOperation());
                    isTransition = true;
                }
				opQueue.Enqueue(new DestroyStageOperation { Stage = current });
				opQueue.Enqueue(new SwitchSceneOpertation { SceneName = next.Scene });
			} else {
                // Within the same scene the old stage slides out first, unless a caller's
                // transition already covers it.
                if (!IsTransitionExists) opQueue.Enqueue(new HideStageOperation { Stage = current });
				
				opQueue.Enqueue(new DestroyStageOperation { Stage = current });
			}
			// For an appended stage current keeps pointing at the existing context, so
			// CreateStageOperation pushes the new object onto that context's stack.
			current = next;
		} else {

            if (next.Parent != StageID.None) {
                bool exist = false;
                // The parent counts as present only if one of the current stack's objects was
                // built from it; if not, the parent is switched to first, recursively, so it sits
                // below this stage.
                foreach(StageObject stage in current.Objs) {
                    if (stage.Context.ID == next.Parent) {
                        exist = true;
                        break;
                    }
                }

                if (!exist) {
                    opQueue.Enqueue(new SwitchStageOperation {
                        StageID = next.Parent,
                        isRecursive = true
                    });
                }
            }
		
            if (!IsTransitionExists) {
                if (next.UseTransition) {
                    opQueue.Enqueue(new BeginTransitionOperation());
                    isTransition = true;
                }
            }
		}

		opQueue.Enqueue(new CreateStageOperation { Current = current, Stage = next });
        // With a fade the stage is shown before the fade ends; without one, Smooth is turned off
        // while preloading.
        if (isTransition) {
            opQueue.Enqueue(new ShowStageOperation{ Stage = current});
            opQueue.Enqueue(new EndTransitionOperation());
        } else {
            opQueue.Enqueue(new ShowStageOperation{ Stage = current, Smooth = !Context.Instance.IsPreloading});
        }
        
        opQueue.Enqueue(new CallbackOperation(EndPoint));

        return true;
	}

    void EndPoint() {
        // Only the outermost switch applies its context to the StageManager.
        if(!isRecursive) {
            StageManager.Instance.ApplyStage(current);
        }
        Coroutine.DelayInvoke(OperationComplete);
    }
}

class RemoveAppendStageOperation : OperationBase {
    public StageID Replace;
    public float Delay;
    public bool RemoveAll;

    LiveOperationQueue opQueue;

    public RemoveAppendStageOperation() {}

    public override void Execute() {
        // Works on the topmost StageObject, and that object's context decides whether a fade is
        // used.
        StageObject current = StageManager.Instance.Current.Current;

        opQueue = new LiveOperationQueue();

        bool isTransition = false;

        if (current.Context.UseTransition) {
            opQueue.Enqueue(new BeginTransitionOperation());
            isTransition = true;
        }

        if (RemoveAll) {
            // RemoveAll keeps only the bottom object of the current context; otherwise just the
            // top object is destroyed.
            opQueue.Enqueue(new DestroyAllAppendStageOperation { Stage = StageManager.Instance.Current });
        } else {
            opQueue.Enqueue(new DestroyAppendStageOperation { Stage = current });
        }

        if (Replace != StageID.None) {
            // Passes the fade state on so the replacement switch neither starts a second fade nor
            // hides the stage under an open one.
            opQueue.Enqueue(new SwitchStageOperation { StageID = Replace, IsTransitionExists = isTransition });
        }

        if (Delay > 0) {
            opQueue.Enqueue(new DelayOperation(Delay));
        }

        if (isTransition) {
            opQueue.Enqueue(new EndTransitionOperation());
        }

        opQueue.Enqueue(new CallbackOperation(base.OperationComplete));
    }
}

class BeginTransitionOperation : OperationBase {

    public BeginTransitionOperation() {}

    public override void Execute() {
        // Creates the overlay with fadeIn set and completes once SceneTransition.Instance exists
        // and has stopped fading.
        GameObject trans = (GameObject)GameObject.Instantiate(Essentials.Instance.sceneTranslation);
        trans.GetComponent<SceneTransition>().fadeIn = true;
        UIManager.Instance.AddToRoot(trans);

        Coroutine.Start(WaitFor());
    }

    IEnumerator WaitFor() {
        while (SceneTransition.Instance == null || SceneTransition.Instance.IsFading) {
            yield return new WaitForEndOfFrame();
        }

        OperationComplete();
    }
}

class EndTransitionOperation : OperationBase {
    public EndTransitionOperation() {}

    public override void Execute() {
        if (SceneTransition.Instance == null) {
            OperationComplete();
            return;
        }

        // Completes at once when no overlay exists; otherwise it fades out, waits for the fade to
        // finish and destroys the overlay.
        SceneTransition.Instance.FadeOut();

        Coroutine.Start(WaitFor());
    }

    IEnumerator WaitFor() {
        while (SceneTransition.Instance.IsFading) {
            yield return new WaitForEndOfFrame();
        }

        GameObject.Destroy(SceneTransition.Instance.gameObject);
        Coroutine.DelayInvoke(OperationComplete);
    }
}

class SwitchSceneOpertation : OperationBase {
    public string SceneName;
    public SwitchSceneOpertation() {}
	
	public override void Execute() {
		// The listener is registered before LoadLevel so the NextScene message, which ends this
		// step, is not missed.
		Message.AddListener(MessageID.NextScene, OnNextScene, false);
        Application.LoadLevel(SceneName);
	}

    void OnNextScene() {
        Message.RemoveListener(MessageID.NextScene, OnNextScene);
        
        // Adds a new instance of the transition prefab to the root of the new scene unless
        // preloading is running.
        if (!Context.Instance.IsPreloading) {
            UIManager.Instance.AddToRoot((GameObject)GameObject.Instantiate(Essentials.Instance.sceneTranslation));

        }

        Coroutine.DelayInvoke(OperationComplete);
    }
}

class CreateStageOperation : OperationBase {
    public StageContext Current;
    public StageContext Stage;

	public CreateStageOperation() {}
	
	public override void Execute() {
        // The StageID is set even when there is no prefab and nothing is created.
        Context.Instance.StageID = Stage.ID;
        if (!string.IsNullOrEmpty(Stage.Prefrab)) {
            Coroutine.Start(CreateStageRoutine());

        } else {
            OperationComplete();

        }
	}

    IEnumerator CreateStageRoutine() {
        // The prefab loads asynchronously and is polled once per frame.
        IAsset<GameObject> asset = ResourceManager.Instance.LoadPrefab(Stage.Prefrab);
        while (!asset.IsComplete) {
            yield return new WaitForEndOfFrame();
        }

        // Create Stage
        StageObject stageObj = UIManager.Instance.AddToRoot<StageObject>(asset.Content.layer);
        stageObj.Context = Stage;

        stageObj.name += " - " + asset.Content.name;
        while (!stageObj.IsStarted) {
            yield return new WaitForEndOfFrame();
        }
        
        stageObj.AddStage(asset.Content);
        // The reference is released only after AddStage has used asset.Content.
        asset.DecreaseReferenceCount();

        while (!stageObj.IsInitialized) {
            yield return new WaitForEndOfFrame();
        }

        // Pushed only after initialization, so Current.Current never returns a half-built object.
        Current.Objs.Push(stageObj);

        OperationComplete();
    }
}

class ShowStageOperation : OperationBase {
    public StageContext Stage;
    public bool Smooth;

    public ShowStageOperation() {}
	
	public override void Execute() {
		if (Stage.Current == null) {
            OperationComplete();
			return;
		}

        // An appended stage hides the one beneath it using its HideType and sends the AppendStage
        // message.
        if (Stage.Current.Context.IsAppend) {
            StageManager.Instance.HidePrev(Stage.Current.HideType);

            Message.Send(MessageID.AppendStage);

        }
			
		Stage.Current.Show(Smooth);
		
		Coroutine.Start(WaitFor());
	}
	
	IEnumerator WaitFor () {
        // Stage.Current is read again each frame, so the wait follows whatever object is on top of
        // the stack.
        while (!Stage.Current.IsComplete) {
			yield return new WaitForEndOfFrame();
		}

        OperationComplete();
	}
}



class HideStageOperation : OperationBase {
    public StageContext Stage;

    public HideStageOperation() {}

	public override void Execute() {
        if (Stage.IsValid) {
            Headline.HideAppendix();

            StageObject[] current = Stage.Objs.ToArray();
            foreach (var cur in current) {
                if (cur.IsDestroyed) {
                    continue;
                }

                UIWidget widget = cur.GetComponent<UIWidget>();
                // Anchors are set to update only on start so they do not undo the slide while it
                // runs.
                widget.updateAnchors = UIRect.AnchorUpdate.OnStart;

                // Slides each live object to x = -710 over 0.1 seconds; completion waits 0.15
                // seconds, slightly longer than the slide.
                TweenX.Begin(cur.gameObject, 0.1f, -710f);
            }

            Coroutine.DelayInvoke(OperationComplete, 0.15f);
		} else {
			OperationComplete();
		}
	}
}

class DestroyStageOperation : OperationBase {

    public StageContext Stage;

    public DestroyStageOperation() {}

	public override void Execute() {
        StageManager.Instance.DestroyStage(Stage);
        Coroutine.DelayInvoke(OperationComplete);
	}
}

class DestroyAppendStageOperation : OperationBase {

    public StageObject Stage;

    public DestroyAppendStageOperation() {}

    public override void Execute() {
        GameObject.Destroy(Stage.gameObject);
        Coroutine.DelayInvoke(OperationComplete);
    }
}

class DestroyAllAppendStageOperation : OperationBase {

    public StageContext Stage;

    public DestroyAllAppendStageOperation() {}

    public override void Execute() {
        List<StageObject> all = new List<StageObject>(Stage.Objs.ToArray());
        // With one object or none there is nothing appended to remove.
        if (all.Count <= 1) {
            OperationComplete();
            return;
        }

        // Pops until one object is left, so 3 objects lead to 2 pops; each popped stage is marked
        // IsManaged before its GameObject is destroyed.
        while (Stage.Objs.Count > 1) {
            StageObject stageObj = Stage.Objs.Pop();
            if (stageObj.stage != null) {
                stageObj.stage.IsManaged = true;
                
            }
            GameObject.Destroy(stageObj.gameObject);
        }

        // The remaining bottom stage is forced active and refreshes its headline and back
        // handling.
        StageObject bottom = Stage.Current;
        bottom.ForceActive();
        if (bottom.stage != null) {
            bottom.stage.UpdateHeadline();
            bottom.stage.GetBack();
        }

        Coroutine.DelayInvoke(OperationComplete);
    }
}
