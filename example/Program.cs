/*
 * Command-line demo that reads five camera settings, runs the ZALDADEX set-up calls, and prints
 * three derived lengths. Then, for each further distance in metres, it prints the row FindBorder
 * gives and the screen points one metre to either side.
 */
using System;
using System.Globalization;

namespace ZALDADEX.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // Five settings plus at least one distance are needed; with fewer arguments it prints
            // usage and exits with 1.
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- CamHeight SAngle WAngle HAngle th metres...");
                return 1;
            }

            // Invariant culture makes '.' the decimal separator whatever the locale; CamHeight
            // takes an integer, so "1000.5" throws FormatException.
            ZALDADEX.CamHeight = int.Parse(args[0], CultureInfo.InvariantCulture);
            ZALDADEX.SAngle = double.Parse(args[1], CultureInfo.InvariantCulture);
            ZALDADEX.WAngle = double.Parse(args[2], CultureInfo.InvariantCulture);
            ZALDADEX.HAngle = double.Parse(args[3], CultureInfo.InvariantCulture);
            ZALDADEX.th = double.Parse(args[4], CultureInfo.InvariantCulture);
            // Set-up runs only after every field is assigned, in the same sequence as the tests'
            // Camera helper.
            ZALDADEX.CreateNewWork(ZALDADEX.ScreenWidth, ZALDADEX.ScreenHeight);
            ZALDADEX.CalcLocation();
            ZALDADEX.CalcAdjust();

            Console.WriteLine("CenterLoc {0} mm, BottomLoc {1} mm, UpperLen {2} mm", ZALDADEX.CenterLoc, ZALDADEX.BottomLoc, ZALDADEX.UpperLen);
            for (int i = 5; i < args.Length; i++)
            {
                double metres = double.Parse(args[i], CultureInfo.InvariantCulture);
                // Truncation toward zero gives whole millimetres: 2.5 gives 2500, 0.0019 gives 1.
                int mm = (int)(metres * 1000);
                // The offsets -1000 and 1000 are millimetres, one metre to each side at that
                // distance.
                ZALDADEX.Point left = ZALDADEX.FindPoint(mm, -1000);
                ZALDADEX.Point right = ZALDADEX.FindPoint(mm, 1000);
                Console.WriteLine("{0} m: row {1}, 1 m left ({2}, {3}), 1 m right ({4}, {5})", metres, ZALDADEX.FindBorder(metres), left.X, left.Y, right.X, right.Y);
            }
            return 0;
        }
    }
}
