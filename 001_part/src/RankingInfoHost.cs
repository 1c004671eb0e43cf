/*
 * Ties a RankingInfo panel to this object's lifetime: Start raises the shared show count and
 * OnDestroy lowers it. The isEnabled flag makes sure Hide runs only after this host has called
 * Show, which keeps the count balanced.
 */
using UnityEngine;

public class RankingInfoHost : MonoBehaviour
{
    public bool checkIsExists = false;
    public UIWidget relatedView;
    bool isEnabled = false;

	// Use this for initialization
	void Start ()
    {
        // With checkIsExists set, the host only joins a panel that already exists.
        if (checkIsExists && !RankingInfo.IsExists)
            return;

        isEnabled = true;
        RankingInfo.Show();
        if(relatedView != null)
        {
            Resize(relatedView);
        }
	}

    void OnDestroy()
    {
        if (isEnabled)
        {
            RankingInfo.Hide();
        }
    }

    /// <summary>
    /// Stretches the view to its parent's full width and height, leaving 125 free at the bottom.
    /// </summary>
    void Resize(UIWidget rect)
    {
        Transform trans = rect.transform;
        Transform parent = trans.parent;
        rect.leftAnchor.target = parent;
        rect.rightAnchor.target = parent;
        rect.bottomAnchor.target = parent;
        rect.topAnchor.target = parent;
        rect.leftAnchor.Set(0, 0);
        rect.rightAnchor.Set(1, 0);

        rect.bottomAnchor.Set(0, 125);
        rect.topAnchor.Set(1, 0);
        rect.ResetAndUpdateAnchors();
    }
}
