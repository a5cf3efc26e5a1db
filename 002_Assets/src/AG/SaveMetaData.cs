// The makers' platform save description (title and texts a console save menu shows).
namespace Ambrosia
{
    /// <summary>
    /// Holds the title and texts of a platform save. The manager puts the file path in Title and
    /// leaves the others empty.
    /// </summary>
    public class SaveMetaData
    {
        public string Title;
        public string OptSubTitle;
        public string OptDescription;
    }
}
