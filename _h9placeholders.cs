// scratch only: placeholders for other owners' missing classes (not committed)
namespace CybeNix.Acquisition { public class AcqProtocol { public class Phase {} } public class AcqProtocolsConfig {} }
namespace CybeNix.DataProcessing { public class Cycler {} }
namespace CybeNix.GUI.Forms { public class ProgressBarForm : System.Windows.Forms.Form {} public class PeakDetectionForm : System.Windows.Forms.Form {} public class ColoredArea {} public class MainForm : System.Windows.Forms.Form {} }
namespace CybeNix.GUI.UserControls { public class PeakDetectionSettingsControl : System.Windows.Forms.UserControl {} }
