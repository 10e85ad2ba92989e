using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
    public class CaptureDeviceUtilities
    {
        //create a logger for this class
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //name of the ePad Driver
        public static string ePadProviderName = string.Empty;

        //boolean to determine if the capture device has an LCD
        public static bool hasLCD = false;

        /// <summary>
        /// COM type library registration of the ePad control; its default value holds the control's
        /// file path.
        /// </summary>
        private static readonly string _EPadRegistryKey = @"TypeLib\{0A88E1AB-6D17-47DB-BEF1-A42C251F27C1}\1.0\0\win32";

        public static CaptureDeviceMetrics DetermineCaptureDeviceType(Control pUserControl)
        {
            _log.Debug("Determining type of capture device.");
            var tCaptureDeviceMetrics = new CaptureDeviceMetrics
                {
                    CaptureDeviceType = CaptureDeviceTypeEnum.Draw,
                    HasLcd = false,
                    Is4X3Device = false,
                    ModelNumber = "0"
                };

            // Look for the ePad, then look for the Topaz
            try
            {
                // The ePad is checked first, but a Topaz found afterwards overrides it, so Topaz
                // wins when both are present.
                if (ePadExists(pUserControl))
                {
                    _log.Info("Found ePad capture device.");
                    tCaptureDeviceMetrics.CaptureDeviceType = CaptureDeviceTypeEnum.ePad;
                    tCaptureDeviceMetrics.HasLcd = hasLCD;
                }
            }
            catch (Exception)
            {
                _log.Info("No ePad driver found.");
            }

            try
            {
                // TopazExists fills ModelNumber, HasLcd and Is4X3Device in the metrics even if no
                // ePad was found.
                if (TopazExists(pUserControl, tCaptureDeviceMetrics))
                {
                    _log.Info("Found Topaz capture device.");
                    tCaptureDeviceMetrics.CaptureDeviceType = CaptureDeviceTypeEnum.Topaz;
                }
            }
            catch (Exception)
            {
                _log.Info("No Topaz driver found.");
            }

            if (tCaptureDeviceMetrics.CaptureDeviceType == CaptureDeviceTypeEnum.Draw)
            {
                _log.Info("No specific capture device found - using Windows Draw.");
            }

            // If no capture device exists, use whatever draw surface we have provided
            return tCaptureDeviceMetrics;
        }

        /// <summary>
        /// Test to see if the EPad exists...
        /// </summary>
        /// <returns></returns>
        private  static bool ePadExists(Control pUserControl)
        {
            _log.Debug("Checking to see if ePad capture device exists.");

            bool tReturn = false;
            AxGIIEPADLib.AxGIIEPad tEPAD = null;
            try
            {
                
                // The registry check comes first so the ActiveX wrapper is never created when the
                // control is not registered.
                if (!EPadDriverInstalled())
                    return false;

                var tAssembly = Assembly.GetExecutingAssembly();
                var tInfo = FileVersionInfo.GetVersionInfo(tAssembly.Location);
                var tProductVersion = tInfo.ProductVersion;

                _log.Debug("Starting check for ePad device using assembly version: " + tProductVersion);

                // typeof forces the interop assembly to load; if that fails the catch below
                // reports no ePad.
                var tEPadAssembly = Assembly.GetAssembly(typeof(AxGIIEPADLib.AxGIIEPad));
                if (!File.Exists(tEPadAssembly.Location))
                    return false;

                _log.Debug("About to try to create new ePad ActiveX wrapper.");
                tEPAD = new AxGIIEPADLib.AxGIIEPad();
                _log.Debug("ePad ActiveX wrapper created successfully.");
                _log.Debug("Starting BeginInit on ePad ActiveX.");
                tEPAD.BeginInit();

                // Add the representation to the user control from which we came in
                pUserControl.Controls.Add(tEPAD);
                tEPAD.EndInit();

                _log.Debug("Init complete ePad ActiveX.");

                short tNumberOfProviders = tEPAD.GetNumProviders();
                short tNumberOfDevices = tEPAD.GetNumDevices();
                bool tDone = false;
                short tCounter;

                for (tCounter = 0; tCounter < tNumberOfProviders && !tDone; tCounter++)
                {
                    //Get the Class ID
                    var tProviderStr = tEPAD.GetProviderClassID(tCounter);

                    //Get the provider information using the provider ID.
                    var tDescription = tEPAD.GetProviderDescription(ref tProviderStr);

                    //Here is the 'Real' provider string.  This string is what is returned as 'tProviderStr' above, with the provider description appended to it with a '-'.  This is the string that will be needed when 'OpenProvider' is called.
                    var tRealProviderString = tProviderStr + " - " + tDescription;

                    //Tell the 'user' about the provider, and then check it (open it)
                    _log.DebugFormat("About to open ePad provider: {0}.", tRealProviderString);
                    if (tEPAD.OpenProvider(ref tRealProviderString))
                    {
                        _log.Debug("ePad provider opened successfully.");

                        //Get number of devices found in this provider.
                        tNumberOfDevices = tEPAD.GetNumDevices();

                        //Tell the 'user' about the devices found
                        if (tNumberOfDevices > 0)
                        {
                            _log.Debug("About to attempt to open ePad connection.");
                            // The connection is opened only to prove the device answers, then
                            // closed at once.
                            if (tEPAD.OpenConnection(0))
                            {
                                _log.Debug("ePad connection opened successfully.");
                                tReturn = true;
                                tDone = true;


                                _log.Debug("About to close ePad connection.");
                                tEPAD.CloseConnection();
                                _log.Debug("ePad connection closed successfully.");

                                // Store the provider name for later use at the global level
                                ePadProviderName = tRealProviderString;

                                // IndexOf greater than zero misses a name that starts with "INK";
                                // a match at index zero leaves hasLCD false.
                                if (ePadProviderName.ToUpper().IndexOf("INK") > 0)
                                    hasLCD = true;
                            }
                        }

                        _log.Debug("About to close ePad provider.");
                        tEPAD.CloseProvider();
                        _log.Debug("ePad provider closed successfully.");
                    }
                }

                pUserControl.Controls.Remove(tEPAD);
            }
            catch (Exception e)
            {
                _log.Debug("Could not succesfully initialize ePad - device doesn't exist.", e);
            }
            finally
            {
                // Disposing the probe also takes it out of the container when a call above threw.
                if (tEPAD != null)
                {
                    tEPAD.Dispose();
                }
            }
            _log.Info("Found ePad = " + tReturn);
            return tReturn;
        }

        /// <summary>
        /// Looks in the windows registry to see if the driver was even installed.
        /// </summary>
        /// <returns></returns>
        private static bool EPadDriverInstalled()
        {
            bool tReturn = false;
            try
            {
                var tKey = Registry.ClassesRoot.OpenSubKey(_EPadRegistryKey);

                if (tKey == null)
                {
                    _log.Info("Registry key for ePad ocx doesn't exist - driver not installed, or control not registered.");
                    tReturn = false;
                }
                else
                {
                    // An empty name reads the key's default value.
                    var tControlPath = (string)tKey.GetValue("");
                    _log.Debug("Registry indicates ePad ActiveX control is at path: " + tControlPath);

                    if (File.Exists(tControlPath))
                    {
                        _log.Debug("Found ePad ActiveX control at specified location.");
                        tReturn = true;
                    }
                    else
                    {
                        _log.Info("Control could not be found at specified location.");
                    }

                    // Closed only on the non-null path; a key opened and then failing in GetValue
                    // is not closed.
                    tKey.Close();
                }

            }
            catch (Exception x)
            {
                _log.Info("Not able to determine if ePad drivers are installed.", x);
            }
            return tReturn;
        }

        /// <summary>
        /// Checks to see if the Signature Gem is installed on this device.
        /// </summary>
        /// <returns></returns>
        private static bool TopazExists(Control pUserControl, CaptureDeviceMetrics pCaptureDeviceMetrics)
        {
            _log.Debug("Checking to see if Topaz capture device exists.");
            bool tReturn = false;
            global::Topaz.SigPlusNET tSigControl = null;

            try
            {
                var tType = typeof(global::Topaz.SigPlusNET);
                _log.DebugFormat("Got Type: {0}", tType.FullName);
                var tTopazAssembly = Assembly.GetAssembly(tType);
                _log.Debug("Got Assembly");

                if (tTopazAssembly == null || !File.Exists(tTopazAssembly.Location))
                {
                    _log.Info("Topaz assembly was not found");
                    return false;
                }

                tSigControl = new global::Topaz.SigPlusNET();

                _log.Debug("Created new instance of Topaz SigPlusNet");

                // Add the representation to the user control from which we came in
                pUserControl.Controls.Add(tSigControl);
                _log.Debug("Added to form.");

                // This hides the control from the user
                tSigControl.Visible = false;

                // Start with the tablet in passive mode
                tSigControl.SetTabletState(0);
                _log.Debug("Tablet state set to 0.");

                //Enable COM Port testing by setting the com test flag to 1
                tSigControl.SetTabletComTest(1);
                _log.Debug("Tablet COM test set to 1");

                // tests for Device
                bool tHasDevice = tSigControl.GetTabletComTest() == 1;

                // Logging out the device test metrics
                _log.InfoFormat("Has Device: {0}", tHasDevice);
                tSigControl.SetTabletState(1);
                _log.Debug("Tablet state set to 1.");
                _log.DebugFormat("Tablet state: {0}", tSigControl.GetTabletState());

                // Execute the tests
				if (tHasDevice && tSigControl.GetTabletState() == 1)
				{
					int tModelNo = 0;
                    _log.Debug("About to get model number.");

					// The model number is read twice with a short pause and only the second
					// reading is used.
					tModelNo = Convert.ToInt32(tSigControl.TabletModelNumber());
					System.Threading.Thread.Sleep(5);
					tModelNo = Convert.ToInt32(tSigControl.TabletModelNumber());
					_log.InfoFormat("Got model number: {0}", tModelNo);
                    pCaptureDeviceMetrics.ModelNumber = Convert.ToString(tModelNo);
                    _log.Debug("Set device metrics.");

					// check if this device has an LCD
                    if (tModelNo > 0)
					{
						_log.Info("Capture device has LCD screen.");
                        pCaptureDeviceMetrics.HasLcd = true;
                        pCaptureDeviceMetrics.Is4X3Device = tSigControl.GetTabletLogicalYSize() > 700;
					}
					else
					{
                        _log.Info("Capture device does not have LCD screen.");
                        pCaptureDeviceMetrics.HasLcd = false;
                        pCaptureDeviceMetrics.Is4X3Device = false;
					}

					// Disable the COM Test
					tSigControl.SetTabletComTest(0);
					tReturn = true;

					// Go back into passive mode
					tSigControl.SetTabletState(0);
				}
				else
				{
					tReturn = false;
				}
				
				// Disable the COM Test
				tSigControl.SetTabletComTest(0);

				// Go back into passive mode
				tSigControl.SetTabletState(0);
				
                // Remove the control from the user control we inherited
                pUserControl.Controls.Remove(tSigControl);
            }
            catch (Exception e)
            {
                _log.Debug("Topaz device initialization failed - device doesn't exist.", e);
            }
            finally
            {
                // Disposing the probe also takes it out of the container when a call above threw.
                if (tSigControl != null)
                {
                    tSigControl.Dispose();
                }
            }
            _log.Debug("Found Topaz device = " + tReturn);
            return tReturn;
        }
        
        private static void _capture_PenDown(object sender, EventArgs e)
        {
            _log.Debug("Got Pen Down Event.");
        }

        private static void _capture_PenUp(object sender, EventArgs e)
        {
            _log.Debug("Got Pen Up Event.");
        }


    }
}
