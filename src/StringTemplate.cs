/*
 * Replaces each {key} placeholder in tpl with the matching Hashtable value's ToString.
 */
using System;
using System.Collections;
using UnityEngine;

public class StringTemplate  {
	public StringTemplate(){}

    public static string Parse(string tpl, Hashtable ht)
    {
        foreach (DictionaryEntry de in ht)
        {
            tpl = tpl.Replace("{" + de.Key.ToString() + "}", de.Value.ToString());
        }
        return tpl;
    }    
}
