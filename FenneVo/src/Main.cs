/*
 * Gives callers access to the assembly this code is compiled into.
 */
namespace FenneVo
{
    using System.Reflection;

    public static class Main
    {
        public static Assembly GetAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }
    }
}
