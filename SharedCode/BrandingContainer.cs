/*
 * Finds branding plugins by loading every Branding*.dll assembly in the application base directory
 * and creating an instance of each public class that implements IBranding. The constructor files
 * each branding under the string it returns for the "CultureInfo" resource key. GetActiveBranding
 * then looks up the current culture name and falls back to the "de-DE" entry. The dictionary is
 * filled once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SharedCode
{
    public class BrandingContainer : Interfaces.IBrandingContainer
    {
        public BrandingContainer()
        {
            var brandings = GetBrandings<Interfaces.IBranding>( AppDomain.CurrentDomain.BaseDirectory );

            Container = new SortedDictionary<string, Interfaces.IBranding>();

            // Only the first branding found for a culture key is kept, because Add would throw on
            // a duplicate key, so later brandings with the same key are skipped.
            foreach ( var branding in brandings.Where( branding => !Container.ContainsKey( branding.GetBrandingValue<string>( "CultureInfo" ) ) ) )
            {
                Container.Add( branding.GetBrandingValue<string>( "CultureInfo" ), branding );
            }
        }

        private SortedDictionary<string, Interfaces.IBranding> Container { get; set; }

        public Interfaces.IBranding GetActiveBranding()
        {
            Interfaces.IBranding branding;
            // TryGetValue leaves branding null on a miss. For example, with culture "en-US" and
            // only "de-DE" loaded, the first lookup fails and the fallback below returns the
            // "de-DE" branding. If neither key is present, the method returns null.
            Container.TryGetValue( CultureInfo.CurrentCulture.Name, out branding );

            if (branding == null)
            {
                Container.TryGetValue("de-DE", out branding);
            }

            return branding;
        }

        private static ReadOnlyCollection<T> GetBrandings<T>( string folder )
        {
            var brandingFilePaths = Directory.GetFiles( folder, "Branding*.dll" );

            var brandings = new List<T>();

            // Each file is handled in its own try block, so a failure loading one file or creating
            // one of its types moves on to the next file.
            foreach ( var brandingFilePath in brandingFilePaths )
            {
                try
                {
                    var assembly = Assembly.LoadFile( brandingFilePath );

                    // GetInterfaces includes interfaces from base types, so inherited
                    // implementations of T also match. Activator.CreateInstance needs a
                    // parameterless constructor, and a failure there is caught below.
                    brandings.AddRange( from type in assembly.GetTypes().Where( type => type.IsClass && !type.IsNotPublic )
                                        select new
                                        {
                                            type,
                                            interfaces = type.GetInterfaces()
                                        }
                                            into q
                                            where q.interfaces.Contains( typeof( T ) )
                                            select Activator.CreateInstance( q.type )
                                                into obj
                                                select (T) obj );
                }
                catch ( ReflectionTypeLoadException ex )
                {
                    for (int i = 0; i < ex.LoaderExceptions.Count(); i++)
                    {
                    }
                }
                catch ( Exception )
                {
                }
            }

            // The list is wrapped read-only so the caller cannot add or remove brandings.
            return new ReadOnlyCollection<T>( brandings );
        }
    }
}
