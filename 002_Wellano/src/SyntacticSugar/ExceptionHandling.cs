/*
 * Runs a delegate and swallows any exception it throws. The async form awaits inside the try, so
 * both a synchronous throw from f and a faulted or canceled task are swallowed.
 */
using System;
using System.Threading.Tasks;

namespace Wellano.SyntacticSugar
{
    internal static class ExceptionHandling
    {
        public static void InvokeIgnoreExceptions(Action a)
        {
            try
            {
                a();
            }
            catch
            {
                // ignored
            }
        }

        public static async Task InvokeIgnoreExceptionsAsync(Func<Task> f)
        {
            try
            {
                await f();
            }
            catch
            {
                // ignored
            }
        }
    }
}
