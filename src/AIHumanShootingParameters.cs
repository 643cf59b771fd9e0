/*
 * Holds one set of AI shooting settings, filled by Load from an XML element. Each known child
 * element that is present gets a fresh settings object, and every field of that object is read
 * from the element's attributes. Both group references start null. Load replaces each group whole,
 * so the code defaults in the nested classes only matter for objects created elsewhere.
 */
using PaperPlaneTools;
using System.Xml;

/// <summary>
/// AI shooting-related parameters that you can set up in designer world during Unity level design.
/// Every <code>AIHumanParameters</code> script has about dozen fields of this type. They are the goals of designer tweaks.
/// </summary>
/// <remarks>
/// If format of <code>Deployed_ModDesign/FormatLibraries/ModFormat/AiConfigFormat.xml</code> changes, you need to modify method <code>Load()</code> below.
/// </remarks>
public class AIHumanShootingParameters
{
	/// <summary>
	/// Currently unused
    /// </summary>
	public string Id = string.Empty ;
	
	public class FirepointLoopParameters
	{
		public int   MinShotsPerSequence = 3;
		public int   MaxShotsPerSequence = 10;
		public int   MinShootingSequences= 1;
		
		public float DecisionWaitIntervalMinSeconds=  2.0f;
		public float DecisionWaitIntervalMaxSeconds = 5.0f;
		
		public float ChoosePlayerAsTargetProbability = 0.3f;
	}
	
	
	public class ShootingPauseParameters
	{
		public float PreShootPauseMinSeconds         = 0.0f;
		public float PreShootPauseMaxSeconds         = 1.0f;
		
		public float PostShootPauseMinSeconds        = 0.0f;
		public float PostShootPauseMaxSeconds        = 1.0f;
		
		public float IntermediateShootPauseMinSeconds = 0.2f;
		public float IntermediateShootPauseMaxSeconds = 0.4f;
		
		public float IntermediateShootProbability    = 0.2f ;
	}
	
	/// <summary>
	/// Both stay null until Load finds the matching child element, so readers must allow for null.
	/// </summary>
	public FirepointLoopParameters  FirepointLoopParams = null;
	public ShootingPauseParameters  ShootingPausesParameters = null;
	

	/// <summary>
	/// Parses an XML element inside <code>AiConfig.xml</code> with helping methods from <code>XmlHelper</code> class.
	/// </summary>
	public void Load( XmlNode shootingParamsNode ) {
		// A null node leaves every field, Id included, unchanged.
		if( shootingParamsNode == null ) return;
		
		
		Id = XmlHelper.GetStringAttribute(shootingParamsNode,"id");
		
		// SelectSingleNode with a bare name matches only a direct child element of that name, and
		// takes the first one if there are several.
		XmlNode firepointLoopParamsNode = shootingParamsNode.SelectSingleNode("FirepointLoopParameters");
		if( firepointLoopParamsNode != null ) {
			// A new object replaces any earlier one, and every field below is then set from the
			// XML, so initializer defaults such as 3 and 10 are overwritten.
			FirepointLoopParams = new FirepointLoopParameters();
			
			// Each read here passes 0 as its last argument, not the initializer value of that
			// field.
			FirepointLoopParams.MinShotsPerSequence = XmlHelper.GetIntAttribute(firepointLoopParamsNode,"MinShotsPerSequence",0);
			FirepointLoopParams.MaxShotsPerSequence = XmlHelper.GetIntAttribute(firepointLoopParamsNode,"MaxShotsPerSequence",0);
			FirepointLoopParams.MinShootingSequences= XmlHelper.GetIntAttribute(firepointLoopParamsNode,"MinShootingSequences",0);
			
			FirepointLoopParams.DecisionWaitIntervalMinSeconds=  XmlHelper.GetFloatAttribute(firepointLoopParamsNode,"DecisionWaitIntervalMinSeconds",0.0f);
			FirepointLoopParams.DecisionWaitIntervalMaxSeconds = XmlHelper.GetFloatAttribute(firepointLoopParamsNode,"DecisionWaitIntervalMaxSeconds",0.0f);
			
			FirepointLoopParams.ChoosePlayerAsTargetProbability = XmlHelper.GetFloatAttribute(firepointLoopParamsNode,"ChoosePlayerAsTargetProbability",0.0f);
		}
		
		XmlNode shootingPauseParamsNode = shootingParamsNode.SelectSingleNode("ShootingPauseParameters");
		if( shootingPauseParamsNode != null ) {
			// Built the same way as the loop group; if this element is missing, the pause settings
			// stay null even when the loop settings were loaded.
			ShootingPausesParameters = new ShootingPauseParameters();
			
			ShootingPausesParameters.PreShootPauseMinSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"PreShootPauseMinSeconds",0.0f);
			ShootingPausesParameters.PreShootPauseMaxSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"PreShootPauseMaxSeconds",0.0f);
			
			ShootingPausesParameters.PostShootPauseMinSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"PostShootPauseMinSeconds",0.0f);
			ShootingPausesParameters.PostShootPauseMaxSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"PostShootPauseMaxSeconds",0.0f);
			
			ShootingPausesParameters.IntermediateShootPauseMinSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"IntermediateShootPauseMinSeconds",0.0f);
			ShootingPausesParameters.IntermediateShootPauseMaxSeconds = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"IntermediateShootPauseMaxSeconds",0.0f);
			
			// Like the other fields, this is stored as read; nothing here keeps it within 0 to 1
			// or keeps any Min below its Max.
			ShootingPausesParameters.IntermediateShootProbability = XmlHelper.GetFloatAttribute(shootingPauseParamsNode,"IntermediateShootProbability",0.0f);
		}
    }
}
