/*
 * Declares MYCONF's two callback signatures: a bool-returning data callback taking an int request
 * type and an item count, and a log callback taking an int type code and text.
 */
namespace MYCONF
{
    public delegate bool dataCallback(int reqType, int ItemCount);

    public delegate void msgCallback(int type, string log);
}
