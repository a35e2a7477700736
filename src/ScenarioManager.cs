using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


/// <summary>
/// <para>This module parses a specific scenario which is text based.The scenario is parsed in advanced and is generated into a MainThread executed list of scenarios.</para>
/// <para>The main scenario consumer then runs on cycles to update the information given to it in each iteration.To set data things can either be run in parallel or in serial</para>
/// <para style="normal">FORMAT SPECIFICATIONS:</para>
/// <para style="normal">[SC_TYPE:CHAR_ID:(TPOS_X,TPOS_Y,TPOS_Z):TARG_ID:OR_SPD]{SCENARIO_SPECIFIC_DATA}</para>
/// <para style="normal">(TPOS_X,TPOS_Y,TPOS_Z) =&gt; TARGET POSITION</para>
/// <para style="normal">TARG_ID =&gt; TARGET CHARACTER FOR ANY FOLLOW/BACKINPAGE/ETC...</para>
/// <para style="normal">OR_SPD =&gt; This is in consideration to the velocity target. Usually the velocity target is based on the spine speed but this parameter may override this</para>
/// </summary>
[ExecuteInEditMode]
public class ScenarioManager : SingletonNode<ScenarioManager> {

	public enum ScenarioEventTypeEnum {NR, NRC, CV, CVC, MV, PO, CH, ED};

	/// <summary>
	/// A line must start with the bracketed header to match, because of ^ with Multiline. The
	/// override speed may be left empty, and the {text} block is optional and greedy up to the last
	/// closing brace.
	/// </summary>
	private const string   SCENARIO_PATTERN_MATCH = @"^\[(?<sc_type>\w+)\:(?<char_id>\d+)\:(?<target_pos>\((?<pos_x>([-+]*\d+(\.\d+)*))\,(?<pos_y>([-+]*\d+(\.\d+)*))\,(?<pos_z>([-+]*\d+(\.\d+)*))\))\:(?<target_id>\d+)\:(?<override_speed>([-+]*\d+(\.\d+)*)*)\](\{(?<text_data>.*)\})*";

	/// <summary>
	/// A Single Element Data
	/// </summary>
	public class ScenarioData{

		public ScenarioEventTypeEnum ScenarioType;
		public int CharacterID;
		public Vector3 TargetPosition;
		public int TargetID;
		public float OverrideSpeed;
		public string TextData;

	}

	private bool isPlaying = false;
	private bool isExecuting = false;

	//Kinda like an asynchronous delegate invoke.. hopefully unity's main thread doesn't track this down
	private Action<ScenarioData, Action> activeCB;

	// Keep track of Scenario Data
	private List<ScenarioData> ScenarioList;

	// Keep track of Scenario Data Idx
	private int currentActiveScenarioDataIdx;

	/// <summary>
	/// Does nothing while already playing or when nothing has been parsed; it restarts from the
	/// first entry.
	/// </summary>
	public void Play(Action<ScenarioData, Action> cb){

		if(isPlaying || ScenarioList.Count == 0){
			return;
		}

		// Turn Play Mode on and initialize callback parameter
		isPlaying = true;
		activeCB = cb;
		// Reset Active Scenario DataIdx
		currentActiveScenarioDataIdx = 0;

	}


	void Awake(){
		ScenarioList = new List<ScenarioData>();
	}

	void Update(){

		// Once the index passes the end, isPlaying stays true, so Play refuses to start again
		// until Pause is called.
		if(!isPlaying || currentActiveScenarioDataIdx >= ScenarioList.Count){
			return;
		}

		// Only run one scenario at a time
		if(isExecuting){
			
			return;

		}else{

			isExecuting = true;

		}


		ScenarioData sc_data = ScenarioList[currentActiveScenarioDataIdx];

		activeCB(
			sc_data,
			()=>{
				// Done Executing
				isExecuting = false;

				// Fetch the Next ScenarioIndex
				advanceToNextScenario();
			}
		);

	}

	/// <summary>
	/// While paused the index does not move, so the same entry runs again after Resume.
	/// </summary>
	private void advanceToNextScenario(){
		// Basically Stop When the Game Becomes Paused as well

		if(isPlaying){
			currentActiveScenarioDataIdx++;
		}

	}

	/// <summary>
	/// Parses the Scenario from a Resource.. Convenient for Test Client Please Don't use in RX
	/// </summary>
	/// <param name="asset_name">Resource Location</param>
	public void ParseScenarioByResourceName(string asset_name){

		// Should Be Under Resources!
		TextAsset ta_entry = Resources.Load<TextAsset>("scenario/" + asset_name);
		// Throws if the resource is missing, because Load returns null.
		this.ParseScenario(ta_entry.ToString());
			
	}

	public void ParseScenario(string scenario_text){

		Regex rex_scenario_format = new Regex(SCENARIO_PATTERN_MATCH, RegexOptions.Multiline);
		MatchCollection mc_match = rex_scenario_format.Matches(scenario_text);

		ScenarioList.Clear();

		foreach(Match m in mc_match){

			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}][{3}:{4}:({5},{6},{7}):{8}:{9}]{{{10}}}", 
				System.DateTime.UtcNow,
				GetType().Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name,
				m.Groups["sc_type"].Value,
				m.Groups["char_id"].Value,
				m.Groups["pos_x"].Value,
				m.Groups["pos_y"].Value,
				m.Groups["pos_z"].Value,
				m.Groups["target_id"].Value,
				m.Groups["override_speed"].Value,
				m.Groups["text_data"].Value
			));

			// Initialize pass-by-value container
			ScenarioData new_scenario_data = new ScenarioData();
			// The entry is added before its fields are filled, so a parse failure below throws and
			// leaves a partial entry in the list.
			ScenarioList.Add(new_scenario_data);
				
			// Cast the scenario event type
			new_scenario_data.ScenarioType = (ScenarioEventTypeEnum)System.Enum.Parse(typeof(ScenarioEventTypeEnum), m.Groups["sc_type"].Value);
			// Grab the character id
			new_scenario_data.CharacterID = int.Parse(m.Groups["char_id"].Value);
			// Get the target position
			float tpos_x = float.Parse(m.Groups["pos_x"].Value, System.Globalization.CultureInfo.InvariantCulture);
			float tpos_y = float.Parse(m.Groups["pos_y"].Value, System.Globalization.CultureInfo.InvariantCulture);
			float tpos_z = float.Parse(m.Groups["pos_z"].Value, System.Globalization.CultureInfo.InvariantCulture);
			new_scenario_data.TargetPosition = new Vector3(tpos_x, tpos_y, tpos_z);
			// Get the Target Id
			new_scenario_data.TargetID = int.Parse(m.Groups["target_id"].Value);
			// Get the overriding speed
			if(m.Groups["override_speed"].Value != string.Empty){
				// Left at 0 when no override speed is given.
				new_scenario_data.OverrideSpeed = float.Parse(m.Groups["override_speed"].Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			// Pass the text data on
			new_scenario_data.TextData = m.Groups["text_data"].Value;

		}
			
	}

	/// <summary>
	/// Does not stop an entry that is already running; only the advance step and the next dispatch
	/// are held.
	/// </summary>
	public void Pause(){
		isPlaying = false;
	}

	public void Resume(){
		isPlaying = true;
	}

}
