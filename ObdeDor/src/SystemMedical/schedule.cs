/*
 * One check result sent through medicalmsg; level2 and breakoff default to 1, and only Finish sets
 * breakoff to 0.
 */
using System;

namespace ObdeDor.SystemMedical
{
    public class schedule
    {
        public Int32 name { get; set; }

        public Int32 level { get; set; }

        public Int32 level2 { get; set; } = 1;

        public string infor { get; set; }

        public Int32 breakoff { get; set; } = 1;

    }
}
