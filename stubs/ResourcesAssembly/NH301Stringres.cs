// Stand-in for NH301Stringres, the string table of the outside resource assembly ResourcesAssembly
// (not in the repository). It holds no text: a string is looked up by its own name in the
// application's localization dictionary (WPFLocalizeExtension), and the name itself is returned
// when the dictionary has no such key, as the lex: markup does.
// Only the members VALLEVEX calls (Controls/ScanSpeedSelector.xaml.cs). It is compiled into VALLEVEX.exe
// (VALLEVEX.csproj links this file).
using WPFLocalizeExtension.Engine;

namespace ResourcesAssembly
{
    public sealed class NH301Stringres
    {
        private static readonly NH301Stringres instance = new NH301Stringres();

        private NH301Stringres()
        {
        }

        public static NH301Stringres GetInstance()
        {
            return instance;
        }

        public string NH301Res_ResPath_KongJianSuDu
        {
            get { return Lookup(nameof(NH301Res_ResPath_KongJianSuDu)); }
        }

        private static string Lookup(string key)
        {
            object value = LocalizeDictionary.Instance.GetLocalizedObject(key, null, LocalizeDictionary.Instance.Culture);
            return value as string ?? value?.ToString() ?? key;
        }
    }
}
