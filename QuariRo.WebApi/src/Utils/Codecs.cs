namespace QuariRo.WebApi.Utils
{
    public static class Codecs
    {
        /// <summary>
        /// Decodes nothing: the stored value is returned unchanged.
        /// </summary>
        public static string XXDecode(string value)
        {
            return value;
        }
    }
}
