/*
 * Generates one random identifier per process run, the first time the class is used.
 */
using System;

namespace QuataTix.Logic.Models
{
    public static class ClientConstants
    {
        public static readonly string ClientId;

        static ClientConstants()
        {
            ClientId = Guid.NewGuid().ToString();
        }
    }
}
