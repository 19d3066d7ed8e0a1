using System.Collections.Generic;

namespace Ixnelix
{
	/// <summary>
	/// The error delegates differ: one gets a string and the other a IxnelixError. Both success
	/// delegates receive a dictionary.
	/// </summary>
	public delegate void FbRequestError (string error);
	public delegate void FbRequestSuccess (Dictionary<string, object> data);
	public delegate void FpRequestError (IxnelixError error);
	public delegate void FpRequestSuccess (Dictionary<string, object> data);
}
