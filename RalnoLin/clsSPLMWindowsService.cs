/*
 * Windows service host: on start it writes a debug log message and constructs clsMain, and on stop
 * it only logs. Dispose releases the container that InitializeComponent creates.
 */
using RalnoLin.App_Code;
using System.ComponentModel;
using System.ServiceProcess;

namespace RalnoLin
{
    public class clsSPLMWindowsService : ServiceBase
    {
        private IContainer components = null;

        public clsSPLMWindowsService()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this name replaces the one assigned there.
            ServiceName = "ZalbeTorService";
        }

        protected override void OnStart(string[] args)
        {
            clsmodADO.DebugLog("Application started-clsMain called-OnStart event in clsSPLMWindowsService");
            clsMain cls = new clsMain();
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            clsmodADO.DebugLog("Application stopped-OnStop event in clsSPLMWindowsService");
            base.OnStop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
