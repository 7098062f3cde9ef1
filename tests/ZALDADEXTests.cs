/*
 * xUnit tests that pin ZALDADEX's computed figures for fixed camera settings. Most tests first
 * call Camera, which writes static fields and reruns set-up, so each result depends on the last
 * Camera call. The assembly attribute turns off parallel runs because the tests share that static
 * state. The search test instead overwrites YLocation and XLocation directly.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALDADEX.Tests
{
    public class ZALDADEXTests
    {
        // Sets the camera fields that the tests vary, then runs the library's own set-up in the
        // order a caller does.
        private static void Camera(int camHeight, double sAngle, double wAngle, double hAngle, double tilt = 0, float distortionX = 0, float distortionY = 0, int wideCenter = 0)
        {
            ZALDADEX.CamHeight = camHeight;
            ZALDADEX.SAngle = sAngle;
            ZALDADEX.WAngle = wAngle;
            ZALDADEX.HAngle = hAngle;
            ZALDADEX.th = tilt;
            // The zero defaults clear any distortion or WideCenter that an earlier test left in
            // the shared fields.
            ZALDADEX.DistortionX = distortionX;
            ZALDADEX.DistortionY = distortionY;
            ZALDADEX.WideCenter = wideCenter;
            ZALDADEX.CreateNewWork(ZALDADEX.ScreenWidth, ZALDADEX.ScreenHeight);
            ZALDADEX.CalcLocation();
            ZALDADEX.CalcAdjust();
        }

        [Fact]
        public void CalcLocation_RowsAscendFromBottomEdgeToSentinel()
        {
            Camera(1000, 45, 60, 40);

            // With these settings YLocation[0] equals BottomLoc at 466, later rows never decrease,
            // and the last row holds -1.
            Assert.Equal(466, ZALDADEX.BottomLoc);
            Assert.Equal(466, ZALDADEX.YLocation[0]);
            for (int y = 1; y < ZALDADEX.ScreenHeight - 1; y++)
                Assert.True(ZALDADEX.YLocation[y] >= ZALDADEX.YLocation[y - 1]);
            Assert.Equal(-1, ZALDADEX.YLocation[ZALDADEX.ScreenHeight - 1]);

            // A centre drift that carries the upper rows past either edge of the table.
            Assert.Null(Record.Exception(() => Camera(1000, 45, 60, 40, wideCenter: 500)));
            Assert.Null(Record.Exception(() => Camera(1000, 45, 60, 40, wideCenter: -500)));
        }

        [Fact]
        public void CalcLocation_FixedFiguresBeyondHorizonAndWideAngle()
        {
            Camera(1000, 20, 60, 40);

            // At SAngle 20, UpperLen is 300000, the entry at YLocMax is -1, and the entry before
            // it lies within 0 to MaxYLoc.
            Assert.Equal(300000, ZALDADEX.UpperLen);
            Assert.Equal(-1, ZALDADEX.YLocation[ZALDADEX.YLocMax]);
            Assert.InRange(ZALDADEX.YLocation[ZALDADEX.YLocMax - 1], 0, ZALDADEX.MaxYLoc);

            // Raising WAngle to 160 makes all three screen lengths 200000.
            Camera(1000, 20, 160, 40);

            Assert.Equal(200000, ZALDADEX.TopScreenLen);
            Assert.Equal(200000, ZALDADEX.HScreenLen);
            Assert.Equal(200000, ZALDADEX.BScreenLen);
        }

        [Fact]
        public void CalcAdjust_RollOffsets()
        {
            Camera(1000, 45, 60, 40, tilt: 90);

            // With th at 90, the point (420, 240) shifts by 100 in both X and Y.
            Assert.Equal(100, ZALDADEX.CalcOffsetX(420, 240));
            Assert.Equal(100, ZALDADEX.CalcOffsetY(420, 240));
        }

        [Fact]
        public void CalcAdjust_DistortionShifts()
        {
            // Setting one distortion at a time isolates each axis: DistortionY 1 moves (420, 290)
            // by -50 in Y, and DistortionX 1 moves it by -25 in X.
            Camera(1000, 45, 60, 40, distortionY: 1);
            Assert.Equal(-50, ZALDADEX.CalcOffsetY(420, 290));

            Camera(1000, 45, 60, 40, distortionX: 1);
            Assert.Equal(-25, ZALDADEX.CalcOffsetX(420, 290));
        }

        [Fact]
        public void FindPoint_MatchesBorderLinesAndMovesWithRoll()
        {
            Camera(1000, 20, 60, 40);
            int row = ZALDADEX.FindBorder(2.0);
            ZALDADEX.Point p = ZALDADEX.FindPoint(2000, 500);

            // FindPoint's X matches FindBorderX at 0.5 m, so its lateral argument is in
            // millimetres. Y counts from the bottom: ScreenHeight 480 minus row 162 gives 318.
            Assert.Equal(ZALDADEX.FindBorderX(row, 0.5), p.X);
            Assert.Equal(ZALDADEX.ScreenHeight - row, p.Y);
            Assert.Equal(455, p.X);
            Assert.Equal(318, p.Y);

            Camera(1000, 20, 60, 40, tilt: 10);
            ZALDADEX.Point q = ZALDADEX.FindPoint(2000, 500);

            // A non-zero th adds CalcOffsetX to X and subtracts CalcOffsetY from Y, both evaluated
            // at the unshifted column 455 and the border row.
            Assert.NotEqual(0, ZALDADEX.CalcOffsetX(455, row));
            Assert.Equal(455 + ZALDADEX.CalcOffsetX(455, row), q.X);
            Assert.Equal(318 - ZALDADEX.CalcOffsetY(455, row), q.Y);
        }

        [Fact]
        public void FindBorder_FirstRowPastDistance()
        {
            Camera(1000, 20, 60, 40);

            // FindBorder returns the first row whose YLocation exceeds the distance in
            // millimetres; 5 m gives 345 because YLocation[344] <= 5000 < YLocation[345].
            Assert.Equal(162, ZALDADEX.FindBorder(2));
            Assert.Equal(260, ZALDADEX.FindBorder(3));
            Assert.Equal(345, ZALDADEX.FindBorder(5));
            Assert.True(ZALDADEX.YLocation[345] > 5000 && ZALDADEX.YLocation[344] <= 5000);
        }

        [Fact]
        public void FindBorder_WholeViewNearerThanMaxAfterFartherView()
        {
            Camera(1000, 20, 60, 40);
            // Camera runs twice, so these rows must come from the second set-up and not from the
            // farther first one.
            Camera(1000, 45, 60, 40);

            Assert.Equal(241, ZALDADEX.FindBorder(1.0));
            Assert.Equal(475, ZALDADEX.FindBorder(2.1));
        }

        [Fact]
        public void FindBorderX_ColumnOfLateralLine()
        {
            Camera(1000, 20, 60, 40);

            Assert.Equal(455, ZALDADEX.FindBorderX(162, 0.5));
            // A lateral offset of -100 gives column 0, the left edge.
            Assert.Equal(0, ZALDADEX.FindBorderX(162, -100));
        }

        [Fact]
        public void BinSeek_FirstIndexPastValue()
        {
            // Small hand-built tables test the searches without set-up; XLocation has a single
            // row, index 0.
            ZALDADEX.YLocation = new int[] { 0, 100, 200, 300 };
            ZALDADEX.XLocation = new int[,] { { 0, 100, 200, 300 } };

            // Both searches over indices 0 to 3 return 2, the first entry above 150.
            Assert.Equal(2, ZALDADEX.BinSeekYLocation(0, 3, 150));
            Assert.Equal(2, ZALDADEX.BinSeekXLocation(0, 3, 0, 150));
        }
    }
}
