/*
 * Declares MYOBJ's callbacks: a bool-returning data callback that receives a ulong type, an int
 * length and a byte array, plus a typed log callback.
 */
namespace MYOBJ
{
    public delegate bool dataCallback(ulong type, int length, byte[] arrMsg);

    public delegate void msgCallback(int type, string log);
}
