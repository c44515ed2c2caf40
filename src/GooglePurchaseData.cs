using System.Collections.Generic;

/// <summary>
/// Reads a purchase receipt ({"Store", "TransactionID", "Payload"}), whose Payload is itself JSON
/// holding the signed purchase data ("json") and its "signature".
/// </summary>
public class GooglePurchaseData
{
    public string inAppPurchaseData;
    public string inAppDataSignature;

    public GooglePurchaseData(string receipt)
    {
        Dictionary<string, object> receiptData = MiniJSON.Json.Deserialize(receipt) as Dictionary<string, object>;
        Dictionary<string, object> payload = MiniJSON.Json.Deserialize((string)receiptData["Payload"]) as Dictionary<string, object>;
        inAppPurchaseData = (string)payload["json"];
        inAppDataSignature = (string)payload["signature"];
    }
}
