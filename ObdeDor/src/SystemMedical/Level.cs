/*
 * Defines an enum where None is -1, so Info through Normal take 0 to 4.
 */
namespace ObdeDor.SystemMedical
{
    public enum Level
    {
        None = -1,
        Info,
        Error,
        Warning,
        Prompt,
        Normal
    }
}
