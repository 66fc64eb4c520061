// Stand-in for I2.Loc.ScriptLocalization: a term's translation is the term itself (one language).
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return Term;
        }
    }
}
