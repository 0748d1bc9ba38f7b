// Stand-in for java.io.File as Android's context hands it out: a path.
namespace java.io
{
    public class File
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string getPath()
        {
            return path;
        }
    }
}
