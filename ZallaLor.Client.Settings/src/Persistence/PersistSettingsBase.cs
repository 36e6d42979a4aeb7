using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;

namespace ZallaLor.Client.Settings.Persistence;

public abstract class PersistSettingsBase<T> : IPersistence<T> 
{
    protected abstract string GetSettingsFileName();

    protected abstract Mutex GetMutex();

    protected abstract Type GetSettingsType();

    /// <summary>
    /// Gets a value indicating whether the settings path exists.
    /// </summary>
    /// <value>
    /// <c>true</c> if the settings path exists; otherwise, <c>false</c>.
    /// </value>
    public bool Exists => File.Exists(GetFileName());

    /// <summary>
    /// Persists the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Persist(T value)
    {
        if (value is not VersionXmlContainerBase container)
        {
            throw new ArgumentNullException(nameof(value));
        }

        SettingsFileHelper.SaveContainer(GetFileName(), GetMutex(), container.RootElement);
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
        var mutex = GetMutex();
        var fileName = GetFileName();

        mutex.WaitOne();

        try
        {
            // If the settings file exists
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Gets the settings instance.
    /// If there is a file with settings, it loads all the settings from this file.
    /// If there is no file with settings, it creates an empty settings instance.
    /// </summary>
    /// <returns></returns>
    public T GetInstance()
    {
        var mutex = GetMutex();
        var fileName = GetFileName();
        var type = GetSettingsType();

        var constructor = type.GetConstructor([typeof(XElement)]);

        if (constructor == null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        if (File.Exists(fileName))
        {
            return (T) constructor.Invoke(new object[]{SettingsFileHelper.GetRootElement(fileName, mutex)});
        }

        constructor = type.GetConstructor(Type.EmptyTypes);

        if (constructor == null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        // If there is no file - create default settings instance.
        return (T)constructor.Invoke(new object[]{});
    }

    /// <summary>
    /// Gets the name of the file.
    /// </summary>
    /// <returns></returns>
    private string GetFileName()
    {
        var fileName = GetSettingsFileName();
        var fileDir = Path.GetDirectoryName(fileName);

        if (!Directory.Exists(fileDir) && !string.IsNullOrEmpty(fileDir))
        {
            Directory.CreateDirectory(fileDir);
        }

        return fileName;
    }
}
