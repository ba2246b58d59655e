// Stand-in for the I2 Localization package (namespace I2.Loc): LocalizedString.
// Written from its caller src/ShapeInfoPrefab.cs.
namespace I2.Loc
{
    /// <summary>
    /// A term name that reads as its translation. Assigning a plain string stores it as the term;
    /// converting to string, or formatting it (ToString), gives the term's text in the current
    /// language at that moment.
    /// </summary>
    public struct LocalizedString
    {
        private string term;

        public static implicit operator LocalizedString(string term)
        {
            return new LocalizedString { term = term };
        }

        public static implicit operator string(LocalizedString localized)
        {
            return LocalizationManager.GetTranslation(localized.term);
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslation(term);
        }
    }
}
