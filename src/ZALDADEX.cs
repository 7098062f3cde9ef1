/*
 * Builds lookup tables that map a tilted camera's screen pixels to ground-plane distances and
 * back. CalcLocation derives the view geometry from CamHeight and the angle fields. It fills
 * YLocation with one forward distance per row, and XLocation with a signed lateral distance per
 * row and doubled-width column. CalcAdjust fills rOffset and D_Diff with per-cell roll and
 * distortion shifts, which FindPoint applies after binary-searching the distance tables. All state
 * is static, so CreateNewWork must run before either calculation, and the searches read whatever
 * was last computed.
 */
using System;

namespace ZALDADEX
{
    public class ZALDADEX
    {
        public const int ScreenWidth = 640;
        public const int ScreenHeight = 480;
        public const int MaxYLoc = 50000;

        public struct Point
        {
            public int X;
            public int Y;
        }
        public static int CamHeight;                //[0-50000](mm)
        public static double SAngle;                //[0-401](0.1deg)
        public static double WAngle;                //[0-4019](0.1deg)
        public static double HAngle;                //[1-872](0.1deg)
        public static float DistortionY;
        public static float DistortionX;
        public static int DistortionOffsetX;
        public static int DistortionOffsetY;

        public static double th;                    //Tilt
        public static int WideCenter;               //[-5000-5000](0.001pixel)
        public static int HeightOffset;
        public static int WideOffset;
        public static int CenterLoc;
        public static int BottomLoc;
        public static int UpperLen;
        public static int TopScreenLen;
        public static int HScreenLen;
        public static int BScreenLen;
        public static int YLocMax;

        public static bool ReqestToSave = false;

        /// <summary>
        /// Both correction tables are indexed [column, row], the reverse order of XLocation.
        /// </summary>
        static public Point[,] D_Diff;
        static public Point[,] rOffset;
        static public int[,] XLocation;     //2D
        static public int[] YLocation;      //1D

        /// <summary>
        /// The calculations touch rows up to ScreenHeight-1 and columns up to 2*ScreenWidth-1, so w
        /// and h must be at least ScreenWidth and ScreenHeight.
        /// </summary>
        public static void CreateNewWork(int w, int h)
        {
            D_Diff = new Point[w * 2, h];
            rOffset = new Point[w * 2, h];
            XLocation = new int[h, w * 2];
            YLocation = new int[h];
        }
        public static void CalcLocation()
        {
            int x, y;
            double d, e1, e2, e0;
            double sa, TopLoc, wb, hu, hc, w0, RowLoc, _f0, ha;
            double MinHAngle = (HAngle / 2.0);
            double DegreeH = (HAngle / 2.0) / (ScreenHeight / 2);
            double w;

            //Center,Bottom location calculation
            wb = CamHeight * Math.Tan((90 - SAngle) * 2 * Math.PI / 360);
            CenterLoc = (int)wb;
            hu = Math.Sqrt(wb * wb + (double)CamHeight * CamHeight);
            // The bottom edge ray sits HAngle/2 below the axis; e0 later recovers its angle, so
            // row 0 starts here.
            BottomLoc = (int)(CamHeight * Math.Tan((90 - (SAngle + (HAngle / 2.0))) * 2 * Math.PI / 360));
            UpperLen = 0;

            //Top of Upper Area Calulation.
            //If this part of camera view is over 90 deg, image can not be get by normal camera.
            if ((90 - SAngle + (HAngle / 2.0)) >= 90)
            {
                UpperLen = 300000;
            }
            else
            {
                TopLoc = CamHeight * Math.Tan((90 - SAngle + (HAngle / 2.0)) * 2 * Math.PI / 360);
                UpperLen = (int)Math.Sqrt((double)CamHeight * CamHeight + TopLoc * TopLoc);
            }

            //intilize l of WallWidth
            if (WAngle > 150)
                TopScreenLen = 200000;
            else
                TopScreenLen = (int)(UpperLen * Math.Tan(((WAngle / 2.0) * 2.0) * Math.PI / 360) * 2.0);

            hc = Math.Sqrt((double)CamHeight * CamHeight + (double)CenterLoc * CenterLoc);
            if (WAngle > 150)
                HScreenLen = 200000;
            else
                HScreenLen = (int)(hc * Math.Tan(((WAngle / 2.0) * 2.0) * Math.PI / 360) * 2.0);

            wb = Math.Sqrt((double)CamHeight * CamHeight + (double)BottomLoc * BottomLoc);
            if (WAngle > 150)
                BScreenLen = 200000;
            else
                BScreenLen = (int)(wb * Math.Tan(((WAngle / 2.0) * 2.0) * Math.PI / 360) * 2.0);
            //調整終り

            w = hu * Math.Tan((HAngle / 2.0 * 2.0) * Math.PI / 360.0);
            w0 = w;
            _f0 = w / (ScreenHeight / 2);
            bool Looked = false;

            // Row y looks at e0 + y*d from vertical. Example: with CamHeight 1000, SAngle 45 and
            // HAngle 60, BottomLoc is 267 and d is 0.125 deg. Row 240 then sits at 15+30 = 45 deg,
            // which gives 1000, matching CenterLoc.
            d = (HAngle / ScreenHeight) * 2.0 * Math.PI / 360.0;//pixel_kakudo
            e1 = Math.PI / 2.0 - SAngle * 2.0 * Math.PI / 360.0;	//declination (rad) 
            e2 = Math.Atan(w0 / hu);
            e0 = Math.Atan((double)BottomLoc / CamHeight);
            // The last row always holds the -1 sentinel; it is YLocMax when no row is past 50000 mm.
            YLocMax = ScreenHeight - 1;
            for (y = 0; y < ScreenHeight - 1; y++)
            {
                _f0 = hu * (Math.Tan(MinHAngle * 2.0 * Math.PI / 360.0) - Math.Tan((MinHAngle - DegreeH) * 2.0 * Math.PI / 360.0));
                MinHAngle -= DegreeH;
                sa = e0 + y * d;
                RowLoc = CamHeight * Math.Tan(sa);
                // Rows beyond MaxYLoc store -1, and the first such row becomes YLocMax, which
                // bounds FindBorder's search.
                if (RowLoc < 0)
                {
                    RowLoc = 0;
                }
                if (RowLoc > MaxYLoc)
                {
                    RowLoc = -1;
                    if (Looked != true)
                    {
                        Looked = true;
                        YLocMax = y;
                    }
                }
                YLocation[y] = (int)(RowLoc);
                // Writing -1 one row ahead keeps a terminator after the last filled row; the next
                // pass overwrites it, and FindPoint's scan stops on it.
                YLocation[y + 1] = -1;

                ha = Math.Sqrt((double)CamHeight * CamHeight + RowLoc * RowLoc);	//CalcFarthest of Y   Length from camera(mm)

                int CalcX1, CalcX2;
                double WideLocation;
                double AngleH, Offset;
                AngleH = WAngle / ScreenWidth;
                Offset = (ScreenHeight / 2 + HeightOffset);
                // Drift shifts the centre column linearly with the row. For example, WideCenter
                // 100, HeightOffset 0 and row 240 give 240*100/240 = 100 columns.
                int Drift = (int)(y * WideCenter / Offset);

                for (x = 0; x < ScreenWidth; x++)
                {
                    // Each column x from centre is written twice: right of ScreenWidth with a
                    // positive distance, and mirrored left with a negative one. With no drift or
                    // offset, every row therefore rises from left to right, as BinSeekXLocation
                    // needs.
                    CalcX1 = ScreenWidth + x + Drift + WideOffset;
                    if (CalcX1 >= ScreenWidth * 2) CalcX1 = (ScreenWidth * 2 - 1);
                    if (CalcX1 < 0) CalcX1 = 0;
                    CalcX2 = ScreenWidth - x + Drift + WideOffset - 1;
                    if (CalcX2 < 0) CalcX2 = 0;
                    if (CalcX2 >= ScreenWidth * 2) CalcX2 = (ScreenWidth * 2 - 1);

                    // Past 88 deg the tangent grows without bound, so 8 * MaxYLoc is stored
                    // instead.
                    if (Math.Abs(AngleH * x) > 88.0)
                        WideLocation = MaxYLoc * 8;
                    else
                        WideLocation = (int)(ha * Math.Tan((AngleH * x) * 2.0 * Math.PI / 360.0));

                    XLocation[y, CalcX1] = ((int)WideLocation);
                    XLocation[y, CalcX2] = ((int)WideLocation * (-1));
                }
                w0 -= _f0;
            }
        }
        /// <summary>
        /// y and x are ground distances. The row is the first whose distance exceeds y or holds -1;
        /// the column comes from searching that row; then the distortion and roll offsets are
        /// applied.
        /// </summary>
        public static Point FindPoint(int y, int x)
        {
            int n, yy, BX, i;
            Point p;


            for (i = 0; i < ScreenHeight * 2; i++)
                if (YLocation[i] > y || YLocation[i] < 0)
                    break;

            n = BinSeekXLocation(0, ScreenWidth * 2 - 1, i, x);	//BinSeek on XLoc(Horizontal plene point)	

            BX = n + D_Diff[n, i].X - rOffset[n, i].X;
            yy = i + D_Diff[n, i].Y - rOffset[n, i].Y + HeightOffset;
            // Subtracting ScreenWidth/2 moves the doubled-width column into screen coordinates,
            // and ScreenHeight - yy flips rows because table row 0 is the bottom of the view.
            p.X = BX - ScreenWidth / 2;
            p.Y = ScreenHeight - yy;

            return p;
        }
        /// <summary>
        /// Adding ScreenWidth/2 turns a screen column into a table column, so x must lie between
        /// -ScreenWidth/2 and 3*ScreenWidth/2 - 1; CalcOffsetY follows the same rule.
        /// </summary>
        public static int CalcOffsetX(int x, int y)
        {
            Point p;
            int XF;

            p.X = x + ScreenWidth / 2;
            p.Y = y;

            XF = D_Diff[p.X, p.Y].X - rOffset[p.X, p.Y].X;
            return XF;
        }
        public static int CalcOffsetY(int x, int y)
        {
            Point p;
            int YF;

            p.X = x + ScreenWidth / 2;
            p.Y = y;

            YF = D_Diff[p.X, p.Y].Y - rOffset[p.X, p.Y].Y;
            return YF;
        }
        public static void CalcAdjust()
        {
            double Roll;
            int X, Y, XX, YY, Mx, My;
            Point p;

            // th is in degrees. Each cell stores rotated minus original position. For example, th
            // 90, XX 10 and YY 0 rotate to (0, -10), giving rOffset (-10, -10).
            Roll = th * Math.PI / 180.0;
            float RY = DistortionY * 0.0001f;
            float RX = DistortionX * 0.0001f;

            for (Y = 0; Y < ScreenHeight; Y++)
            {
                for (X = 0; X < ScreenWidth * 2; X++)
                {
                    XX = X + WideOffset - WideCenter - ScreenWidth;
                    YY = Y + HeightOffset - (ScreenHeight / 2);

                    Mx = (int)(XX * Math.Cos(Roll) + YY * Math.Sin(Roll));
                    My = (int)(YY * Math.Cos(Roll) - XX * Math.Sin(Roll));

                    p.X = XX - Mx;
                    p.Y = YY - My;

                    rOffset[X, Y].X = p.X * -1;
                    rOffset[X, Y].Y = p.Y * -1;
                }
            }

            int YOffset;
            int XOffset;
            float TargetYCenter;
            float TargetXCenter;
            int DY;
            int DX;

            XOffset = DistortionOffsetX;
            YOffset = DistortionOffsetY;

            for (Y = 0; Y < ScreenHeight; Y++)
            {
                for (X = 0; X < ScreenWidth * 2; X++)
                {
                    TargetYCenter = (Y - (ScreenHeight / 2) + YOffset);
                    TargetXCenter = (X - (ScreenWidth));

                    // The vertical shift scales with the row offset times the squared column
                    // offset from ScreenWidth. For example, DistortionY 1, Y 340 and X 740 give
                    // about -0.0001*100*100*100 = -100.
                    DY = (int)(RY * TargetYCenter * TargetXCenter * TargetXCenter * (-1));
                    D_Diff[X, Y].Y = DY;

                    TargetYCenter = (Y - (ScreenHeight / 2) + XOffset);
                    // The horizontal shift mirrors the vertical one: column offset times squared
                    // row offset, with its own row offset, XOffset.
                    DX = (int)(RX * TargetXCenter * TargetYCenter * TargetYCenter * (-1));
                    D_Diff[X, Y].X = DX;
                }
            }
        }
        public static int FindBorder(double border)
        {
            int y;

            // Multiplying border by 1000 scales it to YLocation's units, and capping the search at
            // YLocMax keeps it to filled, rising rows.
            y = BinSeekYLocation(0, YLocMax, border * 1000);
            return y;
        }
        /// <summary>
        /// top stays the lowest probed index whose value exceeds border; the two end indices are
        /// never read. If no value exceeds border, the original top is returned; if every value
        /// does, bottom+1 is returned.
        /// </summary>
        public static int BinSeekYLocation(int bottom, int top, double border)
        {
            int center;
            while ((top - bottom) > 1)
            {
                center = (top + bottom) / 2;
                if (YLocation[center] > border)
                    top = center;
                else
                    bottom = center;
            }

            return top;
        }
        public static int BinSeekXLocation(int bottom, int top, int y, double border)
        {
            int center;
            while ((top - bottom) > 1)
            {
                center = (top + bottom) / 2;
                if (XLocation[y, center] > border)
                    top = center;
                else
                    bottom = center;
            }

            return top;
        }
        public static int FindBorderX(int y, double border)
        {
            int X;

            // Example: with no drift or offsets, columns 639 and 640 both hold 0, so border 0
            // finds 641, returned as 321; negative results clamp to 0.
            X = BinSeekXLocation(0, (ScreenWidth * 2 - 1), y, border * 1000);
            X -= ScreenWidth / 2;
            if (X < 0) X = 0;
            return X;
        }
    }
}
