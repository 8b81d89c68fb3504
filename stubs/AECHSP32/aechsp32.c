/* Stand-in for the key device library AECHSP32.DLL that HaspCheck calls through DllImport.
 * No key device can be had here, so both calls report that no key is attached (0), and
 * HaspCheck's /IN and /OUT take their failure path. Built by 002_part/HaspCheck.csproj with gcc
 * as libAECHSP32.DLL.so beside the exe, where Mono looks for it. */

int HaspLogIn(int SeedCode, int ProgramNum, int pass1, int pass2,
              int RetValue1, int RetValue2, int RetValue3, int RetValue4)
{
    return 0; /* no key attached */
}

int HaspLogOut(int SeedCode, int ProgramNum, int pass1, int pass2,
               int RetValue1, int RetValue2, int RetValue3, int RetValue4, int LoginMode)
{
    return 0; /* no key attached */
}
