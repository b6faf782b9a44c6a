using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    /// <summary>
    /// One weapon in the customize window's weapons tab: its picture, name, description and the
    /// level it opens at.
    /// </summary>
    public class WeaponPanel : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Text nameText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Text levelText;

        public void Init(WeaponsInfo.WeaponInfo weapon)
        {
            image.sprite = weapon.Image;
            nameText.text = weapon.Name.Localize();
            descriptionText.text = weapon.Description.Localize();
            levelText.text = weapon.OpenedLevel.ToString();
        }
    }
}
