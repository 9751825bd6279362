using System.Windows;
using System.Windows.Media;
using MathHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MathHelper.Trigonometry: the plan angles of mate arrows and the turning of components about
    /// their insertion point, all in WPF's sense of rotation (clockwise on screen).
    /// </summary>
    public class SharedTrigonometryTests
    {
        [Fact]
        public void VectorAngleTurnsLocalYOntoTheVector()
        {
            Assert.Equal(0d, Trigonometry.VectorToAngle(new Vector(0, 1)), 6);
            Assert.Equal(90d, Trigonometry.VectorToAngle(new Vector(-1, 0)), 6);
            Assert.Equal(270d, Trigonometry.VectorToAngle(new Vector(1, 0)), 6);
        }

        [Fact]
        public void AngleCheckMapsIntoOneTurn()
        {
            Assert.Equal(270d, Trigonometry.AngleChk(-90));
            Assert.Equal(90d, Trigonometry.AngleChk(450));
            Assert.Equal(360d, Trigonometry.AngleChk(-360));
        }

        [Fact]
        public void OrbitTurnsAboutTheCenterAndBack()
        {
            Point p = Trigonometry.Orbit(new Point(20, 5), new Point(10, 5), 90);
            Assert.Equal(new Point(10, 15), Trigonometry.RoundPoint(p, 5));
            Assert.Equal(new Point(20, 5), Trigonometry.RoundPoint(Trigonometry.Orbit(p, new Point(10, 5), -90), 5));
        }

        [Fact]
        public void TransformTextTurnsByMinusRotationAboutTheInsertionPoint()
        {
            Assert.Equal("Identity", Trigonometry.CalculateTransform(new Point(3, 4), 0));

            Matrix m = Matrix.Parse(Trigonometry.CalculateTransform(new Point(10, 0), 90));
            // The insertion point stays put; a point 10 right of it goes 10 up (-Y).
            Assert.Equal(new Point(10, 0), Trigonometry.RoundPoint(m.Transform(new Point(10, 0)), 5));
            Assert.Equal(new Point(10, -10), Trigonometry.RoundPoint(m.Transform(new Point(20, 0)), 5));
        }
    }
}
