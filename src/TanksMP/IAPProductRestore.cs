/*
 * Offers a restore-purchases action that forwards to UnityIAPManager, and hides its own object as
 * soon as it starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace TanksMP
{
    public class IAPProductRestore : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            gameObject.SetActive(false);
        }

        public void Restore()
        {
            UnityIAPManager.RestoreTransactions();
        }
    }
}
