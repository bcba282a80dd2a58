/*
 * Exports the saved project to PDF. The pages are written to an XPS print file, and an external
 * converter in the startup folder writes a PDF beside it. The PDF path is then passed to
 * Process.Start.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;
using Lifelong.Silverlight.UI;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;
using System.IO;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintPDFCommand : LifelongCommand
    {
        public PrintPDFCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            UIHelper.LifelongCommands.StateChanged();
            string fileName = PrintHelper.GetPrintFile();
            UIPage.PrintDuplex(fileName, true, false);
            // Every ".xps" in the path is replaced, e.g. print.xps becomes print.pdf.
            string pdfFile = fileName.Replace(".xps", ".pdf");
            // When the executable is absent, it is created by copying the .dll of the same name in
            // the startup folder, and later runs reuse it.
            if (!File.Exists(Application.StartupPath + "\\Xps2Pdf.exe"))
            {
                File.Copy(Application.StartupPath + "\\Xps2Pdf.dll", Application.StartupPath + "\\Xps2Pdf.exe");
            }
            // WaitForExit blocks until conversion ends, so the PDF exists before it is started.
            System.Diagnostics.Process.Start(Application.StartupPath + "\\Xps2Pdf.exe", "-sDEVICE=pdfwrite -sOutputFile=\"" + pdfFile + "\" -dNOPAUSE \"" + fileName + "\"").WaitForExit();
            System.Diagnostics.Process.Start(pdfFile);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.ProjectObjects.Project != null;
        }



    }
}
