/*
 * Static properties with no locking and no defaults beyond each type's zero. The RAM test in
 * RamBenchTest reads Total, Used and leeway on each allocation pass, and writes its counters and
 * outcome here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using RamBench.Models;
using System.Net.Sockets;
using System.Security.Cryptography;
using Hardwarehelpers;
namespace RamBench
{
    public static class Globals
    {
        public static Int64 totalAll
        {
            get;
            set;
        }
        public static Int64 errorReturns
        {
            get;
            set;
        }
        public static Int64 goodReturns
        {
            get;
            set;
        }
        public static Int64 Total
        {
            get;
            set;
        }
        public static Int64 Used
        {
            get;
            set;
        }
        public static Int64 UsedRamPerc
        {
            get;
            set;
        }
        /// <summary>
        /// Margin kept below Total when deciding whether to allocate more; ThreadGo1 replaces 0
        /// with 384.
        /// </summary>
        public static int leeway
        {
            get;
            set;
        }
        /// <summary>
        /// Set by ThreadGo1 to 1 when the test completes and to -1 when it throws.
        /// </summary>
        public static int ramTestResult
        {
            get;
            set;
        }
        public static List<string> ramss
        {
            get;
            set;
        }
        public static Int64 UsedWidget
        {
            get;
            set;
        }
        public static Int64 TotalWidget
        {
            get;
            set;
        }
        public static List<string> ramssWidget
        {
            get;
            set;
        }
    }
}
