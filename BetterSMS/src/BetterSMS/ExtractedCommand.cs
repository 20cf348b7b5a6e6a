/*
 * Small data holders. LineElement tags a payload and its MLBCodes command with the line it falls
 * on and its measured float width. ExtractedCommand pairs an MLBCodes code and an extra object
 * with an index.
 */
using System.Windows.Forms;

namespace BetterSMS
{
    class LineElement
    {
        public int lineNo;
        public MLBCodes mlbcode;
        public object data;
        public float width;

        public LineElement(int lineNo, object data, MLBCodes command, float width)
        {
            this.lineNo = lineNo;
            this.data = data;
            this.mlbcode = command;
            this.width = width;
        }
    }

    internal class ExtractedCommand
    {
        public MLBCodes mlbcode;    //for converted/new codes
        public object ext;          //for converted/new codes
        public int idx;

        public ExtractedCommand(MLBCodes mlbcode, object ext, int idx)
        {
            this.mlbcode = mlbcode;
            this.ext = ext;
            this.idx = idx;
        }
    }
}
