// TEMPORARY: GameManager nested classes, to be moved into a GameManager partial file.
public partial class GameManager
{
    public class ColorProfile { }
    public class Loadables { }
    public class EmoteEvent { }
}
