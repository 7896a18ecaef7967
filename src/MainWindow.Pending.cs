using System;

namespace WelneLix
{
    // Parts that later work completes; each throws until then.
    public static class EmbeddedData
    {
        public static string B() => throw new NotImplementedException();
        public static byte[] K() => throw new NotImplementedException();
        public static byte[] l() => throw new NotImplementedException();
        public static byte[] L() => throw new NotImplementedException();
        public static byte[] R() => throw new NotImplementedException();
        public static byte[] q() => throw new NotImplementedException();
        public static byte[] F() => throw new NotImplementedException();
        public static byte[] k() => throw new NotImplementedException();
        public static byte[] M() => throw new NotImplementedException();
    }
}
