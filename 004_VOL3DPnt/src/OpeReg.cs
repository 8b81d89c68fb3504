/*
 * Reads and writes string and DWORD values under HKEY_CURRENT_USER. Each call opens the named
 * subkey, uses one value and closes it again. Failures are caught: the setters then return false,
 * the string getter returns an empty string, and the DWORD getter returns 0.
 */
using Microsoft.Win32;

public static class OpeReg
{
    /// <summary>
    /// レジストリトップ位置＝HKEY_CURRENT_USER
    /// 指定箇所にString値をセットする
    /// </summary>
    /// <param name="strSubKey">レジストリサブキー文字列</param>
    /// <param name="strName">値の名前</param>
    /// <param name="strValue">値</param>
    /// <returns>true、false:セット成功かどうか</returns>
    public static bool SetRegValue(string strSubKey, string strName, string strValue)
    {
        try
        {
            // CreateSubKey creates the key if it is missing, or else opens the existing key for
            // writing.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(strSubKey);
            rk.SetValue(strName, strValue);
            rk.Close();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// レジストリトップ位置＝HKEY_CURRENT_USER
    /// 指定箇所にDWORD値をセットする
    /// </summary>
    /// <param name="strSubKey">レジストリサブキー文字列</param>
    /// <param name="strName">値の名前</param>
    /// <param name="srcData">値</param>
    /// <returns>true、false:セット成功かどうか</returns>
    public static bool SetRegWORD(string strSubKey, string strName, int srcData)
    {
        try
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(strSubKey);
            // Stores the value explicitly as a DWORD, not with the kind inferred from the int.
            rk.SetValue(strName, srcData, RegistryValueKind.DWord);
            rk.Close();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// レジストリトップ位置＝HKEY_CURRENT_USER
    /// 指定箇所にあるString値を取得する
    /// </summary>
    /// <param name="strSubKey">レジストリサブキー文字列</param>
    public static string GetRegValue(string strSubKey, string strName)
    {
        try
        {
            // If the key is missing, OpenSubKey returns null, so the next line throws and the
            // catch returns "". If the name is missing, GetValue returns null and the method
            // returns null, not "". A value that is not a string fails the cast and also gives "".
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(strSubKey);
            string strValue = (string)rk.GetValue(strName);
            rk.Close();
            return strValue;
        }
        catch
        {
            //エラー(ファイルがないとか、そういう場合)は、空文字扱い
            return "";
        }
    }

    /// <summary>
    /// レジストリトップ位置＝HKEY_CURRENT_USER
    /// 指定箇所にあるDWORD値を取得する
    /// </summary>
    /// <param name="strSubKey">レジストリサブキー文字列</param>
    /// <returns>エラー時、０</returns>
    public static int GetRegWORD(string strSubKey, string strName)
    {
        try
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(strSubKey);
            // Unboxing null or a non-int value throws, so a missing value and a stored 0 both
            // return 0.
            int strValue = (int)rk.GetValue(strName);
            rk.Close();
            return strValue;
        }
        catch
        {
            //エラー(ファイルがないとか、そういう場合)は、０扱い
            return 0;
        }
    }
}
