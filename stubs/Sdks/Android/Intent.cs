// Stand-in for android.content.Intent: a launch intent for one package.
namespace android.content
{
    public class Intent
    {
        private readonly string package;

        public Intent(string package)
        {
            this.package = package;
        }
    }
}
