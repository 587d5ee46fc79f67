/*
 * Provides a small text-drawing control and a helper that runs commands through cmd.exe and
 * returns their standard output. MessageLabel repaints itself whenever its text or color changes.
 * RunCmd writes a command line to a hidden cmd process and blocks until that process exits.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ElreRia.UpgradePackage.Helpers;
using System.ServiceProcess;
using System.Web.Services;
using System.Web;

using ElreRia.UpgradePackage.SecurityService;
using Microsoft.Web.Administration;

namespace ElreRia.UpgradePackage
{
    /// <summary>
    /// Draws its own text at the top-left corner in the system default font. Text is kept in a
    /// private field, and setting it to null stores an empty string.
    /// </summary>
    internal class MessageLabel : Control
    {
        private string _text;
        private Color _textColor;

        public MessageLabel()
        {
            _text = "label";
            _textColor = Color.Black;
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value ?? string.Empty;
                Invalidate();
            }
        }

        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(_textColor))
            {
                e.Graphics.DrawString(_text, SystemFonts.DefaultFont, brush, 0, 0);
            }

            base.OnPaint(e);
        }
    }

    public class CmdHelper
    {
        private static string CmdPath = @"C:\Windows\System32\cmd.exe";
        /// <summary>  
        /// 执行cmd指令  
        /// </summary>  
        /// <param name="cmd">一条或多条cmd指令，若是多条指令，则用&amp;隔开  
        /// 如：ipconfig /all &amp; netstat</param>  
        /// <param name="output">输出信息</param> 
        public static void RunCmd(string cmd, out string output)
        {
            // Trailing & characters are removed and &exit is appended, so "ipconfig /all &"
            // becomes "ipconfig /all &exit" and cmd ends after the commands. Without the exit,
            // ReadToEnd would keep waiting for more output.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = CmdPath;//确定程序名  
                p.StartInfo.UseShellExecute = false;//是否指定操作系统外壳进程启动程序  
                p.StartInfo.RedirectStandardInput = true;//重定向标准输入  
                p.StartInfo.RedirectStandardOutput = true;//重定向标准输出  
                p.StartInfo.RedirectStandardError = true;//重定向错误输出  
                p.StartInfo.CreateNoWindow = true;//不显示程序窗口 


                // Standard error is redirected but never read, so output holds only what cmd wrote
                // to standard output.
                p.Start();//启动程序  

                //向cmd窗口写入命令            
                p.StandardInput.WriteLine(cmd);
                p.StandardInput.AutoFlush = true;

                //获取cmd窗口的输出信息  
                output = p.StandardOutput.ReadToEnd();

                p.WaitForExit();//等待程序执行完退出进程  
                p.Close();
            }
        }
    }
}
