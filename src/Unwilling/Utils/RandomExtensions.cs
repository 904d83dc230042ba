namespace Unwilling.Utils
{
    public static class RandomExtensions
    {
        /// <summary>
        /// Picks an index at random, each one as likely as its weight among the weights given.
        /// </summary>
        public static int Choose(float[] probabilities)
        {
            float total = 0f;
            foreach (float probability in probabilities)
            {
                total += probability;
            }

            float randomPoint = UnityEngine.Random.value * total;

            for (int i = 0; i < probabilities.Length; i++)
            {
                if (randomPoint < probabilities[i])
                {
                    return i;
                }

                randomPoint -= probabilities[i];
            }

            return probabilities.Length - 1;
        }
    }
}
