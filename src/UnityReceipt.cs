/*
 * Serializable purchase receipt holding the store name, transaction ID and payload as strings.
 */
using System;
using UnityEngine;

[Serializable]
public class UnityReceipt
{
    public string Store;

    public string TransactionID;

    public string Payload;
}
