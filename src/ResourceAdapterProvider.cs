/*
 * Reports a single resource-to-adapter pairing, mapping the GMScript resource type to
 * GMScriptAdapter, as a one-entry list of type tuples.
 */
using System;
using System.Collections.Generic;
using SolbeTec.Resources;

public class ResourceAdapterProvider : IProvideResourceAdapters
{
    public IEnumerable<Tuple<Type, Type>> ProvidedResourceAdapters()
    {
        return new List<Tuple<Type, Type>> { new Tuple<Type, Type>(typeof(GMScript), typeof(SolbeTec.Resources.GMScriptAdapter)) };
    }
}
