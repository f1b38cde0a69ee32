using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// Holds the heart packs that the store screen lists. In the scene they are set in the inspector;
    /// these defaults stand until then.
    /// </summary>
    public class InAppPurchaser : MonoBehaviour
    {
        [System.Serializable]
        public class HeartPack
        {
            public int value;
            public string priceString;
        }

        private static InAppPurchaser instance = null;

        public HeartPack[] heartPacks = {
            new HeartPack { value = 10, priceString = "$0.99" },
            new HeartPack { value = 60, priceString = "$4.99" },
            new HeartPack { value = 150, priceString = "$9.99" },
        };

        public static InAppPurchaser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<InAppPurchaser>();
                }

                return instance;
            }
        }
    }
}
