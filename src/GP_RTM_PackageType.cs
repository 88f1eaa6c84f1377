/// <summary>
/// Upper-case twin of the message-type list with the same numbering: RELIABLE is 0 and UNRELIABLE
/// is 1.
/// </summary>
public enum GP_RTM_PackageType {
	RELIABLE, UNRELIABLE
}
