namespace WlzActivityAssistant.Core.Model
{
    /// <summary>
    /// A declarable service from the koppeltabel, as linked to one care profile.
    /// </summary>
    public class Prestatie
    {
        public Prestatie(string code, string description, int zorgprofiel)
        {
            Code = code;
            Description = description;
            Zorgprofiel = zorgprofiel;
        }

        public string Code { get; }
        public string Description { get; }
        public int Zorgprofiel { get; }
    }
}
