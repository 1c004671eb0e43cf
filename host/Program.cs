// The host example: plays the part of the Unity player and starts the program. See README.md.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
