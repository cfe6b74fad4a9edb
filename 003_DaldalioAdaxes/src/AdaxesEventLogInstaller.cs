using System.Configuration.Install;
using System.Diagnostics;

namespace Daldalio.Adaxes {
	public class AdaxesEventLogInstaller : EventLogInstaller {
		public AdaxesEventLogInstaller() {
			Log = "Adaxes";
		}

		public override void Install(System.Collections.IDictionary stateSaver) {
			base.Install(stateSaver);

			// Set OverflowAction to OverwriteAsNeeded to ensure
			// logging services won't fail due to not writable log.

			if (EventLog.Exists("Adaxes")) {
				using (var log = new EventLog("Adaxes")) {
					// The second argument is ignored for OverwriteAsNeeded, so 0 only fills the
					// slot; the log must already exist, hence the check above.
					log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
				}
			}
		}
	}
}
