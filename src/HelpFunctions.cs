using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2
{
    /// <summary>
    /// Class filled with static helpful functions and Extension Methods
    /// </summary>
    public static class HelpFunctions
    {
        public static float Angle(Vector2 from, Vector2 to) //Vraca ugao u radijanima
        {
            // Atan2 puts 0 along +X. Adding PiOver2 makes 0 point up (negative Y) and turns angles
            // clockwise on screen. From (0,0) to (0,-1) gives 0, and to (1,0) gives PiOver2.
            float angle = (float)Math.Atan2(to.Y - from.Y, to.X - from.X) + MathHelper.PiOver2;

            //Normalizuj od 0 do 2PI
            if (angle < 0)
                angle += MathHelper.TwoPi;

            return angle;
        }

        /// <summary>
        /// Vraca najkraci ugao izmedju 2 ugla
        /// (Uglovi u radijanima)
        /// </summary>
        public static float DistanceBetweenAngles(float angle1, float angle2)
        {
            //Normalizuj oba ugla da budu u {0, 2PI} formatu
            angle1 = ToZeroToTwoPiFormat(angle1);
            angle2 = ToZeroToTwoPiFormat(angle2);

            float angle1Distance = 0;
            float angle2Distance = 0;

            if (angle1 < MathHelper.Pi)
                angle1Distance = angle1;
            else
                angle1Distance = MathHelper.TwoPi - angle1;

            if (angle2 < MathHelper.Pi)
                angle2Distance = angle2;
            else
                angle2Distance = MathHelper.TwoPi - angle2;

            // The second term is the path through 0. For 0.1 and 2PI-0.1 the direct gap is about
            // 6.08, but through 0 it is 0.2. The result is always in 0..Pi.
            return Math.Min(Math.Abs(angle1 - angle2), angle1Distance + angle2Distance);
        }

        /// <summary>
        /// Normalizes the specified angle (from 0 to 2PI).
        /// </summary>
        /// <param name="angle">The angle to normalize.</param>
        /// <returns>The angle normalized between 0 and 2PI.</returns>
        public static float ToZeroToTwoPiFormat(float angle)
        {
            // C# % keeps the sign of the dividend, so negative input lands in (-2PI, 0] and needs
            // the addition below. -PiOver2 becomes 3PI/2.
            angle %= MathHelper.TwoPi;

            if (angle < 0)
                angle += MathHelper.TwoPi;

            return angle;
        }


        /// <summary>
        /// Povecava currentAngle za changeSpeed u smeru ka gotoAngle
        /// (-currentAngle*changeSpeed-->+gotoAngle)
        /// (Uglovi u radijanima)
        /// </summary>
        public static float PointAngleTowardsAngle(float currentAngle, float gotoAngle, float changeSpeed)
        {
            //Normalizuj oba ugla da budu u {0, 2PI} formatu
            currentAngle = ToZeroToTwoPiFormat(currentAngle);
            gotoAngle = ToZeroToTwoPiFormat(gotoAngle);

            float realDifference = Math.Abs(currentAngle - gotoAngle);

            if (realDifference > MathHelper.Pi)
                realDifference = MathHelper.TwoPi - realDifference;

            //Kompenzuj ako je ugao koji je bliz treba sadasnjoj vrednosti bliz 0/2PI te da dodatne oscilacije ne bi postojale
            if (Math.Abs(currentAngle - gotoAngle) <= changeSpeed || realDifference <= changeSpeed)//ako je razlika manja od promene
                return gotoAngle;//onda nema promene

            // Positive change when the goal is ahead by less than Pi, or when current leads by
            // more than Pi so the shorter way wraps through 2PI. The positive result is not
            // wrapped and can be 2PI or more.
            if ((Math.Abs(gotoAngle - currentAngle) < Math.PI && gotoAngle - currentAngle > 0) ||
               (currentAngle - gotoAngle > Math.PI))//Pozitivna promena
                return currentAngle + changeSpeed;
            else//Negativna promena
                return currentAngle - changeSpeed < 0 ?
                    (currentAngle - changeSpeed) + MathHelper.TwoPi : currentAngle - changeSpeed;
        }

        /// <summary>
        /// Returns the position reached by moving the specified distance from the start position
        /// in the direction of the specified angle (an angle of 0 points up).
        /// </summary>
        /// <param name="startPosition">The start position.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="distance">The distance.</param>
        /// <returns>The resulting position.</returns>
        public static Vector2 GetPosition(Vector2 startPosition, float angle, float distance)
        {
            // The same convention as Angle, so GetPosition(from, Angle(from, to), d) moves toward
            // to. With angle PiOver2 the offset is (distance, 0).
            var newAngle = angle - MathHelper.PiOver2;//Da 0 bude pravac ka gore

            var xOffset = (float)Math.Cos(newAngle) * distance;
            var yOffset = (float)Math.Sin(newAngle) * distance;

            return new Vector2(startPosition.X + xOffset, startPosition.Y + yOffset);
        }

        public static bool ContainsPoint(this Rectangle rectangle, Vector2 position)
        {
            // The casts truncate toward zero, so X of -0.5 becomes 0 and counts as inside a
            // rectangle starting at 0.
            return ContainsPoint(rectangle, (int)position.X, (int)position.Y);
        }

        public static bool ContainsPoint(this Rectangle rectangle, int x, int y)
        {
            // Right and Bottom are exclusive.
            return x >= rectangle.Left &&
                   x < rectangle.Right &&
                   y >= rectangle.Top &&
                   y < rectangle.Bottom;
        }

        public static Rectangle Intersection(this Rectangle rectangle, Rectangle other)
        {
            if (rectangle.Intersects(other))
            {
                int x1 = Math.Max(rectangle.Left, other.Left);
                int y1 = Math.Max(rectangle.Top, other.Top);
                int x2 = Math.Min(rectangle.Right, other.Right);
                int y2 = Math.Min(rectangle.Bottom, other.Bottom);

                return new Rectangle(x1, y1, x2 - x1, y2 - y1);
            }
            else return Rectangle.Empty;
        }

        /// <summary>
        /// Rounds ups the vector.
        /// </summary>
        /// <param name="vector">The vector to round up.</param>
        /// <returns>The rounded up vector.</returns>
        public static Vector2 Round(Vector2 vector)
        {
            // Math.Round defaults to rounding halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return new Vector2((float)Math.Round(vector.X), (float)Math.Round(vector.Y));
        }

        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            // Get all four corners in local space
            var leftTop = new Vector2(rectangle.Left, rectangle.Top);
            var rightTop = new Vector2(rectangle.Right, rectangle.Top);
            var leftBottom = new Vector2(rectangle.Left, rectangle.Bottom);
            var rightBottom = new Vector2(rectangle.Right, rectangle.Bottom);

            // Transform all four corners into work space
            Vector2.Transform(ref leftTop, ref transform, out leftTop);
            Vector2.Transform(ref rightTop, ref transform, out rightTop);
            Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
            Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

            // Find the minimum and maximum extents of the rectangle in world space
            var min = Vector2.Min(Vector2.Min(leftTop, rightTop), Vector2.Min(leftBottom, rightBottom));
            var max = Vector2.Max(Vector2.Max(leftTop, rightTop), Vector2.Max(leftBottom, rightBottom));

            // Return that as a rectangle
            return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        public static Vector2 ToVector2(this Point point)
        {
            return new Vector2(point.X, point.Y);
        }

        /// <summary>
        /// Stepenasta (prema brzini) promena variable ka vrednosti towards (ne moze preci "towards")
        /// </summary>
        public static float PointVariableTowardsVariable(float variable, float towards, float speed)
        {
            //Ako bi jednom promenom varijabla bila plus/minus van cilja onda joj se dodeljuje da bude u cilju
            if (Math.Abs(variable - towards) <= speed)//Kompenzacija da ne bi bilo treperenja
            {
                variable = towards;
            }
            else if (variable < towards)
            {
                variable += speed;
            }
            else
            {
                variable -= speed;
            }
            return variable;
        }

        public static string AddLineBreaks(string text, SpriteFont font, float width, float scale)
        {
            string[] words = text.Split(' ');
            int i = 0, wordCount = 0;

            string returnText = "";
            string line = "";

            while (i < words.Length)
            {
                // A word that does not fit starts a new line. It is never split, so one word wider
                // than width still overflows. Each line keeps a trailing space.
                if (font.MeasureString(line + words[wordCount]).X * scale >= width)
                {
                    returnText += line + Environment.NewLine;
                    line = "";
                }

                line += words[wordCount] + ' ';
                wordCount++;

                i++;
            }

            returnText += line;

            return returnText;
        }

        public static Color ChangeAlpha(this Color color, float value)
        {
            // This Color constructor takes 0..1 components, hence the division by 255. value is
            // the alpha in 0..1.
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f, value);
        }

        /// <summary>
        /// Moves the current vector a unit towards the specified vector.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="goTowards">The location where vector should move to.</param>
        /// <param name="speed">The distance to move by.</param>
        public static Vector2 MoveTowards(this Vector2 vector, Vector2 goTowards, float speed)
        {
            // Returning the target when it is closer than speed keeps the move from overshooting
            // it.
            if (Vector2.Distance(vector, goTowards) < speed)
                return goTowards;

            Vector2 move = goTowards - vector;
            move.Normalize();
            return vector + move * speed;
        }

        /// <summary>
        /// Moves the specified vector in the direction of its angle.
        /// </summary>
        /// <param name="vector">The vector to move.</param>
        /// <param name="angle">The angle to move towards.</param>
        /// <param name="speed">The distance to move by.</param>
        public static Vector2 MoveTowards(this Vector2 vector, float angle, float speed)
        {
            return GetPosition(vector, angle, speed);
        }

        public static float MoveTowards(this float value, float goTowards, float speed)
        {
            return PointVariableTowardsVariable(value, goTowards, speed);
        }

        public static int MoveTowards(this int value, int goTowards, int speed)
        {
            return (int)PointVariableTowardsVariable(value, goTowards, speed);
        }

        public static void Fill<T>(this T[] container, T fillValue)
        {
            // Every slot gets the same fillValue, which for reference types is one shared
            // instance.
            for (int i = 0; i < container.Length; i++)
                container[i] = fillValue;
        }

        public static Rectangle MorphTo(this Rectangle current, Rectangle goTowards, int speed)
        {
            // Each component moves independently by up to speed, so some edges can reach the goal
            // before others.
            int x = MoveTowards(current.X, goTowards.X, speed);
            int y = MoveTowards(current.Y, goTowards.Y, speed);
            int width = MoveTowards(current.Width, goTowards.Width, speed);
            int height = MoveTowards(current.Height, goTowards.Height, speed);

            return new Rectangle(x, y, width, height);
        }
    }
}
