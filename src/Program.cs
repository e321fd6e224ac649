/*
 * Entry point: creates the Optima export app and runs Execute.
 */
namespace EWOptima
{
    class Program
    {
        static void Main(string[] args)
        {
            var app = new EWOptima.EWOptimaApp();
            app.Execute();
        }
    }
}
