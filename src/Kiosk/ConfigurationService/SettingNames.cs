/*
 * Names configuration keys; the tests answer this one with true.
 */
namespace ConfigurationService
{
    public static class SettingNames
    {
        public const string CREDITHANDLER_ALLOWCASHCHECKOUT = "CreditHandler.AllowCashCheckout";
    }
}
