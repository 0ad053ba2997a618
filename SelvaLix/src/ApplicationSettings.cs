using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;


namespace SelvaLix
{
	/// <summary>
	/// Keeps the calibration values as strings and stores them as XML in HearingAid.config under
	/// Application.LocalUserAppDataPath. That path includes the product name and version, so
	/// another version reads and writes a different file. XmlSerializer writes only the public
	/// read/write properties and needs the implicit parameterless constructor.
	/// </summary>
	public class ApplicationSettings
    {
        #region Variables

	    // This private variable controls whether the app settings need to be written to the XML file or not.
	    private bool appSettingsChanged = false;
	
	    // This variable holds the value of the mic.
	    private string m_Mic;
	
	    // This variable holds the value of the level.
	    private string m_Level;
	
	    // This variable holds the value of the maxin.
	    private string m_MaxIn;
	
	    // This variable holds the value of the maxint.
	    private string m_MaxInt;
	
	    // This variable holds the value of the maxout.
	    private string m_MaxOut;

	    #endregion

	    #region Properties

	    /// <summary>
	    /// This property gets and sets the mic.
	    /// </summary>
	    /// <value>
	    /// Type: string.  The value for the mic.
	    /// </value>
	    public string Mic
	    {
		    get
		    {
			    return m_Mic;
		    }
		    set
		    {
			    // Only write the value if it is different from existing value
			    if (value != m_Mic)
			    {
				    m_Mic = value;
				    // indicate that the settings need to be written when the app shuts down
				    appSettingsChanged = true;
			    }
		    }
	    }
	    
	    /// <summary>
	    /// This property gets and sets the level.
	    /// </summary>
	    /// <value>
	    /// Type: string.  The value for the level.
	    /// </value>
	    public string Level
	    {
		    get
		    {
			    return m_Level;
		    }
		    set
		    {
			    // Only write the value if it is different from existing value
			    if (value != m_Level)
			    {
				    m_Level = value;
				    // indicate that the settings need to be written when the app shuts down
				    appSettingsChanged = true;
			    }
		    }
	    }
	    
	    /// <summary>
	    /// This property gets and sets the maxIn.
	    /// </summary>
	    /// <value>
	    /// Type: string.  The value for the maxIn.
	    /// </value>
	    public string MaxIn
	    {
		    get
		    {
			    return m_MaxIn;
		    }
		    set
		    {
			    // Only write the value if it is different from existing value
			    if (value != m_MaxIn)
			    {
				    m_MaxIn = value;
				    // indicate that the settings need to be written when the app shuts down
				    appSettingsChanged = true;
			    }
		    }
	    }
	    
	    /// <summary>
	    /// This property gets and sets the maxInt.
	    /// </summary>
	    /// <value>
	    /// Type: string.  The value for the maxInt.
	    /// </value>
	    public string MaxInt
	    {
		    get
		    {
			    return m_MaxInt;
		    }
		    set
		    {
			    // Only write the value if it is different from existing value
			    if (value != m_MaxInt)
			    {
				    m_MaxInt = value;
				    // indicate that the settings need to be written when the app shuts down
				    appSettingsChanged = true;
			    }
		    }
	    }
	    
	    /// <summary>
	    /// This property gets and sets the maxOut.
	    /// </summary>
	    /// <value>
	    /// Type: string.  The value for the maxOut.
	    /// </value>
	    public string MaxOut
	    {
		    get
		    {
			    return m_MaxOut;
		    }
		    set
		    {
			    // Only write the value if it is different from existing value
			    if (value != m_MaxOut)
			    {
				    m_MaxOut = value;
				    // indicate that the settings need to be written when the app shuts down
				    appSettingsChanged = true;
			    }
		    }
	    }

	    #endregion
	
	    #region Methods

	    /// <summary>
	    /// This function is used to save the settings to the xml configuration file.
	    /// </summary>
	    public Boolean SaveAppSettings()
	    {
		    // Writes only once a setter has changed a value. The flag is never cleared, so after
		    // one change every later call writes again. The return value says whether a write was
		    // attempted, not whether it worked: a failure shows a message box and still returns
		    // true.
		    if (appSettingsChanged)
		    {
			    StreamWriter writer = null;
			    XmlSerializer serializer = null;
			    try
			    {
				    // create a serializer and stream writer to write out the xml file
				    serializer = new XmlSerializer(typeof (ApplicationSettings));
				    // Passing false overwrites any existing file rather than appending to it.
				    writer = new StreamWriter(Application.LocalUserAppDataPath + "\\HearingAid.config", false);
				    // write the settings to the file
				    serializer.Serialize(writer, this);
			    }
			    catch (Exception e)
			    {
                    MessageBox.Show(e.Message);
			    }
			    finally
			    {
				    // close the stream writer				
				    if (writer != null)
				    {
					    writer.Close();
				    }
			    }
		    }
		    return appSettingsChanged;
	    }
		

	    /// <summary>
	    /// This function is used to load the application settings from the xml configuration file.
	    /// </summary>
	    public Boolean LoadAppSettings()
	    {
		    // A missing file returns false without a message. A read or parse error shows a
		    // message and returns false, keeping the current values.
		    XmlSerializer deserializer = null;
		    FileStream reader = null;
		    Boolean appSettingsLoaded = false;
		    try
		    {
			    // create a deserializer and file reader to read in the xml file
			    deserializer = new XmlSerializer(typeof (ApplicationSettings));
			    FileInfo info = new FileInfo(Application.LocalUserAppDataPath + "\\HearingAid.config");
			    if (info.Exists)
			    {
				    reader = info.OpenRead();
				    // Deserializing builds a separate instance and runs its setters there, so this
				    // instance's change flag is untouched.
				    ApplicationSettings loadSettings = (ApplicationSettings) deserializer.Deserialize(reader);
				    // Assigning the backing fields directly means loaded values do not count as
				    // changes, so SaveAppSettings does not write them back unchanged.
				    m_Mic = loadSettings.Mic;
				    m_Level= loadSettings.Level;
				    m_MaxIn = loadSettings.MaxIn;
				    m_MaxInt = loadSettings.MaxInt;
				    m_MaxOut= loadSettings.MaxOut;
				    // indicate that the settings have been loaded (in case the same app uses this code again)
				    appSettingsLoaded = true;
			    }
		    }
		    catch (Exception e)
		    {
                MessageBox.Show(e.Message);
		    }
		    finally
		    {
			    // close the file reader				
			    if (reader != null)
			    {
				    reader.Close();
			    }
		    }
		    return appSettingsLoaded;
	    }
	    

	    #endregion

    }
}
