/*
 * Configures one level row: a key counter, an achieved icon, an instantiated icon prefab set to
 * locked or unlocked, and a localized title.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class HeroicMemoryLevelUI : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI counter;
        public Image achievedIcon;

        public RectTransform imageTransform;

        public void Configure(int gotKeys, int keysToUnlockThis, string _levelName, GameObject prefab )
        {
            // Clamps the key count to the range 0 to keysToUnlockThis. For example, 7 keys with 5
            // needed shows "5/5".
            int gotKeysLimitedToMaximum = Mathf.Clamp(gotKeys, 0, keysToUnlockThis);
            // Despite its name, achieved is true while keys are still short. For example, 3 of 5
            // gives true, so the counter is shown and the icon locked; 5 of 5 gives false, so
            // achievedIcon is shown, the counter hidden and the icon unlocked.
            bool achieved = gotKeysLimitedToMaximum < keysToUnlockThis;

            counter.text = gotKeysLimitedToMaximum.ToString() + "/" + keysToUnlockThis.ToString();

            achievedIcon.gameObject.SetActive(gotKeysLimitedToMaximum >= keysToUnlockThis);
            counter.gameObject.SetActive(achieved);

            GameObject image = Object.Instantiate<GameObject>(prefab);
            // SetParent keeps world position here, so the scale is reset to one and the prefab's
            // anchored position and size are copied afterwards.
            image.transform.SetParent(imageTransform);
            image.transform.localScale = Vector3.one;
            (image.transform as RectTransform).anchoredPosition3D = (prefab.transform as RectTransform).anchoredPosition3D;
            (image.transform as RectTransform).sizeDelta = (prefab.transform as RectTransform).sizeDelta;

            // The prefab must carry a HeroicMemoryLevelUIIcon, because the component is used
            // without a null check.
            var replado = image.GetComponent<HeroicMemoryLevelUIIcon>();
            if (achieved)
            {
                replado.Lock();
            }
            else
            {
                replado.Unlock();
            }

            title.text = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(_levelName);
        }
    }
}
