// Billing service stand-in of Unity IAP's receipt check: the tangles hold no key material and the validator accepts no receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class InvalidReceiptDataException : Exception
    {
        public InvalidReceiptDataException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new InvalidReceiptDataException("No store key here: the receipt cannot be validated");
        }
    }
}
