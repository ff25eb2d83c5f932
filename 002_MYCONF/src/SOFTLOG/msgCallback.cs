/*
 * Declares SOFTLOG's log callback, which takes only the message string and no type code.
 */
namespace SOFTLOG
{
    public delegate void msgCallback(string log);
}
