namespace Obrefen.Installer.Platform.Core.Internationalization
{
    /// <summary>
    /// The product string table (Product.resx): the product's messages, by SDE_ key.
    /// </summary>
    public static class Product
    {
        private static readonly StringTable table = new StringTable(typeof(Product));

        public static void SetDefaultCulture(short lcid)
        {
            table.SetDefaultCulture(lcid);
        }

        public static string GetStringFromEnum(string key)
        {
            return table.GetString(key, null);
        }
    }
}
