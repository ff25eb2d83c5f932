/*
 * Provides a static method with an empty body that the JIT is told never to inline.
 */
namespace Stubs
{
    using System.Runtime.CompilerServices;

    internal class NoOpHost
    {
        /// <summary>
        /// NoInlining keeps each call to this empty method as a real call rather than letting the
        /// JIT remove it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void NoOp()
        {
        }
    }
}
