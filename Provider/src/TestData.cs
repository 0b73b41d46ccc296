/*
 * Test data entry point: CreateData runs CreateAttendances, and GetRandomIndex returns a random
 * index below the given total.
 */
using System;

namespace Provider
{
    public class TestData
    {
        private static int seed = 9000000;
        private static int GetRandomIndex(int total)
        {
            Random r = new Random();
            return r.Next(total);
        }

        public static void CreateData()
        {
            CreateAttendances();
        }

        private static void CreateAttendances()
        {
        }
    }
}
