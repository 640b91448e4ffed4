// Stand-in for I2 Localization's LanguageData: a language the game offers, by name and code.
namespace I2.Loc
{
    public class LanguageData
    {
        public readonly string Name;
        public readonly string Code;

        public LanguageData(string name, string code)
        {
            Name = name;
            Code = code;
        }
    }
}
