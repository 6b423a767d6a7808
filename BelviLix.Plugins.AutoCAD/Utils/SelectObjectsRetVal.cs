/*
 * Three outcomes a selection of drawing objects can report: success, cancel, failure.
 */
namespace BelviLix.Plugins.AutoCAD.Utils
{
    public enum SelectObjectsRetVal
    {
        SUCCESS,
        CANCELED,
        FAILED
    }
}
