/*
 * Shows a reward by copying a drop row's type, ID, count and rarity into its Icon and applying
 * them; Hide only deactivates the object.
 */
using UnityEngine;
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.UI
{
    public class RewardIcon : MonoBehaviour
    {
        public Icon icon;

        public void ApplyChange(Drop drop)
        {
            gameObject.SetActive(true);
            icon.IconType = drop.n_DROP_TYPE;
            icon.IconID = drop.n_DROP_ID;
            icon.Count = drop.n_COUNT;
            icon.Rare = drop.n_RARE;
            icon.ApplyChange();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
