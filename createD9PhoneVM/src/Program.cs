/*
 * Picks a folder path and passes it, with fixed site and directory names, to
 * IISManger.createVirtualDirectory.
 */
using System;
using D9VM;
using System.IO;

namespace createD9PhoneVM
{
    class Program
    {
        static void Main(string[] args)
        {
            string physicalPath = Path.Combine(Environment.CurrentDirectory, @"Program\Soltavel");
            // A first command-line argument replaces the default path, which depends on the
            // working directory.
            if (args.Length > 0)
                physicalPath = args[0];
            D9VM.D9VM.returnValue r = D9VM.D9VM.IISManger.createVirtualDirectory("Default Web Site", "D9ERP", "D9Phone", physicalPath);
        }
    }
}
