// The makers' per-class logger: each class keeps one; the game writes nothing through it.
public class AGLog<T>
{
}
