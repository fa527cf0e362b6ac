namespace WlzActivityAssistant.Core.Model
{
    /// <summary>
    /// A care profile (zzp) from the zzpcodes file: its number, short name and description.
    /// </summary>
    public class Zorgprofiel
    {
        public Zorgprofiel(int code, string descriptionShort, string description)
        {
            Code = code;
            DescriptionShort = descriptionShort;
            Description = description;
        }

        public int Code { get; }
        public string DescriptionShort { get; }
        public string Description { get; }
    }
}
