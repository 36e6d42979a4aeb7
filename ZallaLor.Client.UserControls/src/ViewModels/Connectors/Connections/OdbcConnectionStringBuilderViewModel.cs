using ZallaLor.Client.Ui.Common.ViewModels;
using ZallaLor.Client.Ui.Common;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Input;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
  /// <summary>
  /// Builds an ODBC connection string of the form DSN=...;UID=...;PWD=... from the installed data
  /// sources and tracks whether it changed since load.
  /// </summary>
  public class OdbcConnectionStringBuilderViewModel : ViewModelBase
  {
    private readonly byte[] _inSettingsHash;
    private IConnectionString _connectionString;
    private int _dataSourceIndex;
    private string _userName;
    private string _password;

    #region Constructors

    public OdbcConnectionStringBuilderViewModel() : this(null) { }

    private readonly SHA256 _sha256 = SHA256.Create();
    /// <summary>
    /// Constructor: with single parameter
    /// </summary>
    /// <param name="connectionString"></param>
    public OdbcConnectionStringBuilderViewModel(IConnectionString connectionString) : base(null)
    {
      _connectionString = connectionString;
      DataSources = new ObservableCollection<string>();
      ReloadDataSourcesCommand = new ZallaLor.Client.Ui.Common.DelegateCommand(ReloadDataSources,
        x => true);
      ReloadDataSources(null);
      GetUserNamePassword();
      // The baseline hash is taken after the data sources are loaded and the stored string applied.
      _inSettingsHash = GetSettingsHash();
    }
    #endregion Constructors

    #region Methods:Private

    /// <summary>
    /// This method is used to ExtractValue from a connection string part
    /// </summary>
    private static string ExtractValue(string part)
    {
      // Splits on every '=', so a value that itself contains '=' is cut off at that character.
      string[] tempString = part.Split('=');

      if (tempString.Length < 2)
      {
        return null;
      }
      return tempString[1];
    }

    private void GetUserNamePassword()
    {
      if (_connectionString?.ConnectionString == null)
      {
        return;
      }

      foreach (var part in _connectionString.ConnectionString.Split(';'))
      {
        // Matching is by substring, so any part containing "uid" or "pwd" anywhere, key or value,
        // is read as the user name or password.
        if (part.ToLower().Contains("uid"))
        {
          UserName = ExtractValue(part);
        }
        if (part.ToLower().Contains("pwd"))
        {
          Password = ExtractValue(part);
        }
      }
    }

    /// <summary>
    /// Sets the connection string object and reads the user name and password from it.
    /// </summary>
    public void SetConnectionString(IConnectionString connectionString)
    {
      _connectionString = connectionString;
      GetUserNamePassword();
    }

    /// <summary>
    /// This method is responsible for loading the available data sources.
    /// </summary>
    /// <param name="obj"></param>
    private void ReloadDataSources(object obj)
    {
      LoadDataSources();
      // Data sources must be loaded before the string is re-applied, because selecting a DSN looks
      // up its index in DataSources.
      ConnectionString = _connectionString?.ConnectionString;
    }

    /// <summary>
    /// This Method loads the datasources.
    /// </summary>
    private void LoadDataSources()
    {
      DataSources.Clear();
      IntPtr environmentHandle = IntPtr.Zero;

      // Allocate the ODBC environment and save handle.
      if (OdbcWrapper.SQLAllocEnv(ref environmentHandle) == -1)
        return;

      // Declare buffers for result :
      StringBuilder driverDescription = new StringBuilder(1024);
      StringBuilder driverAttributes = new StringBuilder(1024);
      int descriptionLength = 0;
      int attributesLength = 0;

      //Call the driver manager to return the DataSources in a specific order - first set.
      int retcode = OdbcWrapper.SQLDataSources(environmentHandle, 2 /* SQL_FETCH_FIRST */, driverDescription,
        driverDescription.Capacity, ref descriptionLength, driverAttributes, driverAttributes.Capacity, ref attributesLength);

      // The driver manager returns 0 for success; any other code, including "no more data", ends
      // the enumeration.
      while (retcode == 0)
      {
        DataSources.Add(driverDescription.ToString());

        //grab the next data source in the list...
        retcode = OdbcWrapper.SQLDataSources(environmentHandle, 1 /* SQL_FETCH_NEXT */, driverDescription,
          driverDescription.Capacity, ref descriptionLength, driverAttributes, driverAttributes.Capacity, ref attributesLength);
      }
    }

    /// <summary>
    /// Modified compares this hash with the one taken at construction; the password is part of the
    /// hashed text.
    /// </summary>
    private byte[] GetSettingsHash()
    {
      byte[] dataToHash = System.Text.Encoding.UTF8.GetBytes(ConnectionString);

      return _sha256.ComputeHash(dataToHash);
    }

    /// <summary>
    /// Writes the built connection string back to the connection string object.
    /// </summary>
    /// <returns> Always true. </returns>
    public bool Save()
    {
      if (_connectionString != null) _connectionString.ConnectionString = ConnectionString;

      return true;
    }
    #endregion Methods:Private

    #region Properties:Public

    /// <summary>
    /// A string that represents an ODBC connection string with username and password.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        // An out-of-range index, including the -1 that IndexOf gives for an unknown DSN, yields an
        // empty string.
        if (!DataSources.Any() || DataSourceIndex >= DataSources.Count || DataSourceIndex < 0)
          return "";

        // Without a user name the UID and PWD parts are left out, even when a password is set.
        if (UserName.IsNullOrEmpty())
          return $"DSN={DataSources[DataSourceIndex]};";

        return $"DSN={DataSources[DataSourceIndex]};UID={UserName};PWD={Password};";
      }
      // The setter only parses its input; what the getter returns is rebuilt from the current
      // properties.
      set => SetConnectionString(value);
    }

    /// <summary>
    /// Reads the data source, user name and password from a connection string.
    /// </summary>
    /// <param name="connectionString"></param>
    private void SetConnectionString(string connectionString)
    {
      if (connectionString.IsNullOrEmpty())
        return;

      foreach (var part in connectionString.Split(';'))
      {
        if (part.IsNullOrEmpty())
          continue;

        string[] keyValue = part.Split('=');
        if (keyValue.Count() > 1)
        {
          // Keys are compared case-insensitively, and unknown keys are ignored.
          switch (keyValue[0].ToLower())
          {
            case "dsn":
              SelectDataSource(keyValue[1]);
              break;
            case "uid":
              UserName = keyValue[1];
              break;
            case "pwd":
              Password = keyValue[1];
              break;
          }
        }
      }
    }

    /// <summary>
    /// Selects the data source with the given name.
    /// </summary>
    /// <param name="dataSource"></param>
    private void SelectDataSource(string dataSource)
    {
      DataSourceIndex = DataSources.IndexOf(dataSource);
    }

    /// <summary>
    /// A command used to reload the available data sources.
    /// </summary>
    public ICommand ReloadDataSourcesCommand { get; private set; }

    /// <summary>
    /// A property used to check if settings changed.
    /// </summary>
    public bool Modified
    {
      get
      {
        return !_inSettingsHash.SequenceEqual(GetSettingsHash());
      }
    }

    /// <summary>
    /// Readonly ObservableCollection property to return the Datasources
    /// </summary>
    public ObservableCollection<string> DataSources { get; private set; }

    /// <summary>
    /// A notifying property to return the index of Data Source from the collection DataSources
    /// </summary>
    public int DataSourceIndex
    {
      get => _dataSourceIndex;
      set => SetNotifyingProperty(() => DataSourceIndex, ref _dataSourceIndex, value);
    }

    /// <summary>
    /// A notifying property to get the username
    /// </summary>
    public string UserName
    {
      get => _userName;
      set => SetNotifyingProperty(() => UserName, ref _userName, value);
    }

    /// <summary>
    /// A notifying property to get the password
    /// </summary>
    public string Password
    {
      get => _password;
      set => SetNotifyingProperty(() => Password, ref _password, value);
    }
    #endregion Properties:Public


  }
}
