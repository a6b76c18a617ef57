namespace RandomNumbers
{
    // A seeded generator, so the same seed gives the same numbers.
    public class RandomNumbersGenerator
    {
        private System.Random random;

        public RandomNumbersGenerator(int seed) {
            random = new System.Random(seed);
        }

        // From min up to but excluding max.
        public int Range(int min, int max) {
            return random.Next(min, max);
        }

        public float Range(float min, float max) {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
