// Replacement for the third-party Communication.IO.Tools.CRCTool helper, which no registry serves:
// it hands the CRC-32 on to System.IO.Hashing.
using System.IO.Hashing;

namespace Communication.IO.Tools
{
    public class CRCTool
    {
        public enum CRCCode { CRC32 }

        // CRC-32 is the only code the plug-in asks for.
        public void Init(CRCCode codingType)
        {
        }

        public ulong crctablefast(byte[] p)
        {
            return Crc32.HashToUInt32(p);
        }
    }
}
