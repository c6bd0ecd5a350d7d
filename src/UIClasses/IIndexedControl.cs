/*
 * Lets a control carry an integer index that can be read and changed.
 */
namespace ElleVel.UIClasses
{
    public interface IIndexedControl
    {
        int GetIndex();
        void SetIndex(int value);
    }
    
}
