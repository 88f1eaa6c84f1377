/*
 * Lists the value kinds a property list can hold, implicitly numbered 0 to 5 in order.
 */
using System;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
///
/// Enum for various plist value types
public enum ISD_PlistValueTypes {
	String, Integer, Float, Boolean, Array, Dictionary
}
