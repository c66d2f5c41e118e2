// Stands in for the billing service, which is not rebuilt: every purchase answers unpaid.
using UnityEngine;

public class StoreManager
{
    public static StoreManager Instance { get; } = new StoreManager();

    public void PurchasePackage(string package)
    {
        Debug.Log("store: " + package + " was not paid for");
        GameManager.Instance.PurchaseProductResult(package, false, false, "", "", null);
    }

    public void RestoreCompletedTransactions()
    {
        Debug.Log("store: nothing to restore");
    }
}
