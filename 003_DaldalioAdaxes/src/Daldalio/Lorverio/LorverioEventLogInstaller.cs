using System.Configuration.Install;
using System.Diagnostics;

namespace Daldalio.Lorverio {
	public class LorverioEventLogInstaller : EventLogInstaller {
		public LorverioEventLogInstaller() {
			Log = "Lorverio";
		}

		public override void Install(System.Collections.IDictionary stateSaver) {
			base.Install(stateSaver);

			// Set OverflowAction to OverwriteAsNeeded to ensure
			// logging services won't fail due to not writable log.

			if (EventLog.Exists("Lorverio")) {
				using (var log = new EventLog("Lorverio")) {
					// The second argument is ignored for OverwriteAsNeeded, so 0 only fills the
					// slot; the log must already exist, hence the check above.
					log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
				}
			}
		}
	}
}
