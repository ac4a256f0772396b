using System;
using Vector.FileEditors.LINConsistencyChecker;

// Checks the LDF file given as argument: prints the findings and exits with the result code
// (0 success, 1 warning, 2 error).
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: CheckLdf FILE.ldf");
            return 2;
        }

        string errors;
        int result = ConsistencyCheckerModule.GetCheckResult(args[0], out errors);
        if (!string.IsNullOrEmpty(errors))
        {
            Console.WriteLine(errors);
        }
        return result;
    }
}
