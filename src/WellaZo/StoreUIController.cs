/*
 * Builds the store list at startup: for each heart pack in the purchaser singleton, it clones the
 * prefab, fills its value and price text, parents it under the "Panel" child and makes its button
 * play a click sound.
 */
using UnityEngine;
using WellaZo;
using UnityEngine.UI;
using UnityEngine.Events;

namespace WellaZo
{
    public class StoreUIController : MonoBehaviour
    {

        public GameObject packPrefab;
        Transform productList;

        void Start()
        {
            productList = transform.Find("Panel");

            for (int i = 0; i < InAppPurchaser.Instance.heartPacks.Length; i++)
            {
                var heartPack = InAppPurchaser.Instance.heartPacks[i];
                GameObject o = GameObject.Instantiate(packPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                Transform t = o.transform;
                t.Find("Value").GetComponent<Text>().text = heartPack.value.ToString();
                t.Find("PriceString").GetComponent<Text>().text = heartPack.priceString;
                t.SetParent(productList, true);
                // Reparenting while keeping world position changes local scale to preserve world
                // size, so the scale is reset to one here.
                t.localScale = Vector3.one;
                t.GetComponent<Button>().onClick.AddListener(() => {
                    Utilities.Instance.PlayButtonSound();
                });
            }
        }
    }
}
