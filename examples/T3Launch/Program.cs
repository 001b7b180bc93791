// Plays the T3 accounting program: calls the COM launcher as T3 does when a user opens the robot.
// Usage: T3Launch.exe cAcc_Id iYear cUser_Id cSub_id cAuth cSource cTime [code expand1 expand2 expand3]
using System;
using System.Linq;

class T3Launch
{
    static int Main(string[] args)
    {
        if (args.Length < 7)
        {
            Console.WriteLine("usage: T3Launch.exe cAcc_Id iYear cUser_Id cSub_id cAuth cSource cTime [code expand1 expand2 expand3]");
            return 2;
        }
        string[] a = args.Concat(Enumerable.Repeat("", 11)).Take(11).ToArray();
        int rc = new lanviria.Lanviria_Class().T3_rallatix(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10]);
        Console.WriteLine("T3_rallatix returned " + rc);
        return rc;
    }
}
