// Stand-in for the body-scanning web service: the "scan" itself. A plain parametric body built
// from height and weight as stacks of rings around vertical axes (torso with neck and head, two
// legs, two hanging arms), in centimetres, y up, feet at y = 0, facing +z, the body's left at -x.
// The named girths are ring perimeters of the same points that go into the model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ScanService
{
    public class BodyModel
    {
        public class Girth
        {
            public string Name;
            public List<double[]> Points = new List<double[]>();   // the ring, closed (first point repeated)
            public double[] Center;
            public double Perimeter;                                 // cm
        }

        public const int Segments = 24;
        public readonly List<double[]> Vertices = new List<double[]>();
        public readonly List<int[]> Faces = new List<int[]>();    // 1-based, as in OBJ
        public readonly List<Girth> Girths = new List<Girth>();

        // (height fraction, radius fraction, depth/width ratio, girth name)
        static readonly (double y, double r, double d, string name)[] Torso = {
            (0.47, 0.085, 0.8, null), (0.52, 0.100, 0.8, "Hip Circumference"), (0.58, 0.088, 0.75, null),
            (0.62, 0.080, 0.75, "Narrow Waist Circumference"), (0.66, 0.086, 0.75, null),
            (0.72, 0.098, 0.75, "Chest Circumference"), (0.78, 0.105, 0.6, null), (0.82, 0.070, 0.8, null),
            (0.835, 0.034, 1, "Collar Circumference"), (0.86, 0.032, 1, null), (0.88, 0.050, 1, null),
            (0.93, 0.058, 1, null), (0.97, 0.050, 1, null), (0.995, 0.025, 1, null) };
        static readonly (double y, double r, double d, string name)[] Leg = {
            (0.0, 0.025, 1, null), (0.04, 0.025, 1, null), (0.15, 0.035, 1, null), (0.27, 0.032, 1, null),
            (0.35, 0.042, 1, null), (0.42, 0.052, 1, "Left Thigh Circumference"), (0.47, 0.050, 1, null) };
        static readonly (double y, double r, double d, string name)[] Arm = {
            (0.45, 0.018, 1, null), (0.50, 0.020, 1, null), (0.60, 0.024, 1, null), (0.64, 0.022, 1, null),
            (0.70, 0.027, 1, "Left Upper Arm Circumference"), (0.79, 0.030, 1, null) };

        /// <summary>height in cm, weight in kg; girths grow with the square root of the BMI over 22.</summary>
        public BodyModel(double height, double weight)
        {
            double h = height;
            double bmi = weight / (h / 100 * h / 100);
            double k = Math.Clamp(Math.Sqrt(bmi / 22), 0.75, 1.6);
            Stack(Torso, 0, h, k, 0.46 * h, h, true);
            Stack(Leg, -0.048 * h * k, h, k, 0, double.NaN, true);
            Stack(Leg, 0.048 * h * k, h, k, 0, double.NaN, false);
            Stack(Arm, -0.13 * h * k, h, k, 0.44 * h, double.NaN, true);
            Stack(Arm, 0.13 * h * k, h, k, 0.44 * h, double.NaN, false);
        }

        static double Q(double v) => Math.Round(v * 100) / 100 + 0.0;   // 0.01 cm, the model file's step (+ 0.0 turns -0 into 0)

        /// <summary>Rings bottom to top around the axis x = cx, z = 0, with optional end points that close it.</summary>
        void Stack((double y, double r, double d, string name)[] rings, double cx, double h, double k,
            double bottomY, double topY, bool named)
        {
            int first = Vertices.Count;
            foreach (var ring in rings)
            {
                int start = Vertices.Count;
                for (int j = 0; j < Segments; j++)
                {
                    double a = 2 * Math.PI * j / Segments;
                    double rx = ring.r * h * k;
                    Vertices.Add(new[] { Q(cx + rx * Math.Cos(a)), Q(ring.y * h), Q(rx * ring.d * Math.Sin(a)) });
                }
                if (named && ring.name != null)
                {
                    var g = new Girth { Name = ring.name, Center = new[] { Q(cx), Q(ring.y * h), 0.0 } };
                    for (int j = 0; j <= Segments; j++) g.Points.Add(Vertices[start + j % Segments]);
                    for (int j = 0; j < Segments; j++) g.Perimeter += Dist(g.Points[j], g.Points[j + 1]);
                    Girths.Add(g);
                }
            }
            for (int i = 0; i + 1 < rings.Length; i++)
            {
                for (int j = 0; j < Segments; j++)
                {
                    int a = first + i * Segments + j + 1, b = first + i * Segments + (j + 1) % Segments + 1;
                    Faces.Add(new[] { a, a + Segments, b + Segments });
                    Faces.Add(new[] { a, b + Segments, b });
                }
            }
            Cap(cx, bottomY, first, false);
            Cap(cx, topY, first + (rings.Length - 1) * Segments, true);
        }

        void Cap(double cx, double y, int ringStart, bool top)
        {
            if (double.IsNaN(y)) return;
            Vertices.Add(new[] { Q(cx), Q(y), 0.0 });
            int c = Vertices.Count;
            for (int j = 0; j < Segments; j++)
            {
                int a = ringStart + j + 1, b = ringStart + (j + 1) % Segments + 1;
                Faces.Add(top ? new[] { a, b, c } : new[] { a, c, b });
            }
        }

        static double Dist(double[] p, double[] q)
        {
            double dx = p[0] - q[0], dy = p[1] - q[1], dz = p[2] - q[2];
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>The same mesh as a plain OBJ text (for the web viewer), in the converted model's units (mm).</summary>
        public string ToObj()
        {
            var sb = new StringBuilder();
            var c = CultureInfo.InvariantCulture;
            foreach (var v in Vertices) sb.Append("v ").Append((v[0] * 10).ToString("F1", c)).Append(' ').Append((v[1] * 10).ToString("F1", c)).Append(' ').Append((v[2] * 10).ToString("F1", c)).Append('\n');
            foreach (var f in Faces) sb.Append("f ").Append(f[0]).Append(' ').Append(f[1]).Append(' ').Append(f[2]).Append('\n');
            return sb.ToString();
        }
    }
}
