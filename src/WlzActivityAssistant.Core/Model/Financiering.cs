/*
 * Holds one financing rule: a zorgprofiel declared as a prestatie over a date range, with a
 * priority, an optional AGB code and a removal flag. Each property setter goes through MvvmLight's
 * Set, which stores the value and raises PropertyChanged only when it differs, so bound views
 * refresh. Equality is by value over all seven properties, and the == operator and GetHashCode use
 * the same fields. As a result, two separately built rules with equal values compare equal.
 * ImportReader builds these objects, and ImportCsvWriter and XmlWriter read them back out.
 */
using System;
using GalaSoft.MvvmLight;

namespace WlzActivityAssistant.Core.Model
{
    public class Financiering : ViewModelBase, IEquatable<Financiering>
    {
        private DateTime _begindatum;
        private DateTime? _einddatum;
        private Prestatie _prestatie;
        private int _prioriteit;
        private Zorgprofiel _zorgprofiel;
        private int? _agbCode;
        private bool _remove;

        /// <summary>
        /// Zorgprofiel and prestatie must not be null. The other values are stored as given, with
        /// no check that einddatum lies after begindatum.
        /// </summary>
        public Financiering(Zorgprofiel zorgProfiel, Prestatie prestatie, DateTime begindatum, DateTime? einddatum, int prioriteit, int? agbCode = null, bool remove = false)
        {
            Zorgprofiel = zorgProfiel ?? throw new ArgumentNullException(nameof(zorgProfiel));
            Prestatie = prestatie ?? throw new ArgumentNullException(nameof(prestatie));
            Begindatum = begindatum;
            Einddatum = einddatum;
            Prioriteit = prioriteit;
            AgbCode = agbCode;
            Remove = remove;
        }
        
        public Zorgprofiel Zorgprofiel
        {
            get => _zorgprofiel;
            set => Set(ref _zorgprofiel, value);
        }

        public Prestatie Prestatie
        {
            get => _prestatie;
            set => Set(ref _prestatie, value);
        }

        public DateTime Begindatum
        {
            get => _begindatum;
            set => Set(ref _begindatum, value);
        }

        public DateTime? Einddatum
        {
            get => _einddatum;
            set => Set(ref _einddatum, value);
        }

        public int Prioriteit
        {
            get => _prioriteit;
            set => Set(ref _prioriteit, value);
        }

        public int? AgbCode
        {
            get => _agbCode;
            set => Set(ref _agbCode, value);
        }

        public bool Remove
        {
            get => _remove;
            set => Set(ref _remove, value);
        }

        #region Equality Members

        public bool Equals(Financiering other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Zorgprofiel and Prestatie are compared with object.Equals, so they match by
            // reference unless those types override Equals. Nullable dates and AGB codes match
            // when both are null or both hold the same value.
            if (Equals(Zorgprofiel, other.Zorgprofiel) && Equals(Prestatie, other.Prestatie))
                if (Begindatum.Equals(other.Begindatum))
                    if (Einddatum.Equals(other.Einddatum))
                        if (Prioriteit == other.Prioriteit)
                            if (AgbCode == other.AgbCode)
                                return Remove == other.Remove;

            return false;
        }

        /// <summary>
        /// Builds a one-line summary such as 'Declareer &lt;short description&gt; als &lt;code&gt;
        /// (&lt;begin&gt; - &lt;end&gt;) (&lt;priority&gt;)', with day and month printed without
        /// leading zeros. It then appends the AGB code in parentheses when one is set, and ' X'
        /// when the rule is marked for removal.
        /// </summary>
        public override string ToString()
        {
            var s = "Declareer " + this.Zorgprofiel.DescriptionShort + " als " + this.Prestatie.Code;
            s += Einddatum.HasValue ? string.Format(" ({0:d-M-yyyy} - {1:d-M-yyyy})", Begindatum, Einddatum) : string.Format(" (vanaf {0:d-M-yyy})", Begindatum);
            s += string.Format(" ({0})", Prioriteit);
            if (AgbCode.HasValue)
                s += string.Format(" ({0})", AgbCode);
            if (Remove)
                s += " X";
            return s;
        }

        public override bool Equals(object obj)
        {
                if (obj is null)
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                // Requires the exact same runtime type, so an instance of a derived class never
                // equals a plain Financiering.
                if (obj.GetType() != this.GetType())
                    return false;
            return Equals((Financiering) obj);
        }

        public override int GetHashCode()
        {
            // Mixes each field's hash in with the multiplier 397; unchecked lets the
            // multiplication wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = Zorgprofiel != null ? Zorgprofiel.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Prestatie != null ? Prestatie.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Begindatum.GetHashCode();
                hashCode = (hashCode * 397) ^ Einddatum.GetHashCode();
                hashCode = (hashCode * 397) ^ Prioriteit;
                hashCode = (hashCode * 397) ^ AgbCode.GetHashCode();
                hashCode = (hashCode * 397) ^ Remove.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(Financiering left, Financiering right)
        {
            // Two nulls are equal and a null never equals an instance; otherwise the typed Equals
            // overload decides.
            if (left is null)
                return right is null;
            return left.Equals(right);
        }

        public static bool operator !=(Financiering left, Financiering right)
        {
            return !(left == right);
        }

        #endregion
    }
}
