/*
 * Tests a text as an identifier-like name, first its leading character, then every character.
 */
namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 数据校验
    /// </summary>
    public static class suVerifyData
    {
        /// <summary>
        /// 是否为合法的名称：非空，以字母或下划线开头，只含字母、数字和下划线
        /// </summary>
        public static bool IsSymbol(string text)
        {
            // char.IsLetter accepts any Unicode letter, so "城市" passes; null and "" return false.
            if (string.IsNullOrEmpty(text) || !(char.IsLetter(text[0]) || text[0] == '_')) return false;
            foreach (char c in text)
            {
                if (!char.IsLetterOrDigit(c) && c != '_') return false;
            }
            return true;
        }
    }
}
