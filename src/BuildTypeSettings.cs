/*
 * Holds the build type that BuildConfigurator reads on first access, plus developer and statistics
 * flags.
 */
using UnityEngine;

public class BuildTypeSettings : Singleton<BuildTypeSettings>
{
	public BuildConfigurator.BuildType BuildType;
	public bool developerBuild = false;
	public bool developerBuildControl = false;
	public bool StatisticsCollection = true;
}
