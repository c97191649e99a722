// Stand-in for the maker's licence check (RegistApplication). It always refuses:
// no key, setting or date makes it pass.
namespace RegistApplication
{
    public class RegistClass
    {
        public RegistClass(string code, string version)
        {
        }

        public bool Regist(ref string error)
        {
            error = "licence check refused (stand-in)";
            return false;
        }
    }
}
