using System;

namespace DraroLia.Example
{
    /// <summary>
    /// Opens the database file named by the first argument and prints what the library tells of it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- path/to/file.db");
                return 1;
            }

            using (DraroLia database = new DraroLia(args[0]))
            {
                Console.WriteLine("Version: " + database.GetGarraliaDatabaseVersion());
                Console.WriteLine("Contains measurements: " + database.ContainsMeasurements());
            }
            return 0;
        }
    }
}
