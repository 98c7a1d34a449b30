using System.Text.RegularExpressions;

namespace Game.Utils
{
    public static class EmailValidator
    {
        private const string LocalPart = @"[^\s@""(),:;<>\[\]\\]+";
        private const string DomainLabel = @"[^\s@""(),:;<>\[\]\\.]+";

        public static bool Validate(string email, bool allowTopLevelDomains, bool allowInternational)
        {
            if (string.IsNullOrEmpty(email))
                return false;
            if (!allowInternational && Regex.IsMatch(email, @"[^\x00-\x7F]"))
                return false;
            string domain = allowTopLevelDomains ? DomainLabel + @"(\." + DomainLabel + ")*" : DomainLabel + @"(\." + DomainLabel + ")+";
            return Regex.IsMatch(email, "^" + LocalPart + "@" + domain + "$");
        }
    }
}
