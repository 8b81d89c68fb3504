/*
 * Reads and writes string and DWORD values under a HKEY_CURRENT_USER subkey and turns any
 * exception into a fallback result.
 */
using Microsoft.Win32;
using System;

internal static class basOpeReg
{
    /// <summary>
    /// Creates the subkey if it is missing and returns a boxed true, or false on any exception, so
    /// callers cast the result to bool.
    /// </summary>
    public static object SetRegValue(string strSubKey, string strName, string strValue)
    {
        object result = null;
        try
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(strSubKey);
            registryKey.SetValue(strName, strValue);
            registryKey.Close();
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }

    public static object SetRegWORD(string strSubKey, string strName, int srcData)
    {
        object result = null;
        try
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(strSubKey);
            registryKey.SetValue(strName, srcData, RegistryValueKind.DWord);
            registryKey.Close();
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }

    public static string GetRegValue(string strSubKey, string strName)
    {
        string result = null;
        try
        {
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(strSubKey);
            // A missing key leaves registryKey null and lands in the catch, giving ""; a missing
            // value converts from null to "" too.
            result = Convert.ToString(registryKey.GetValue(strName));
            registryKey.Close();
        }
        catch (Exception)
        {
            result = "";
        }
        return result;
    }

    public static int GetRegWORD(string strSubKey, string strName)
    {
        int result = 0;
        try
        {
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(strSubKey);
            // A missing value or key both give 0, which cannot be told apart from a stored 0.
            result = Convert.ToInt32(registryKey.GetValue(strName));
            registryKey.Close();
        }
        catch (Exception)
        {
            result = 0;
        }
        return result;
    }
}
