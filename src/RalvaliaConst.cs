/*
 * Shared string names for dialogue types and the tutorial scenario, held as mutable static fields
 * rather than constants.
 */
using UnityEngine;
using System;

public class RalvaliaConst {
	public RalvaliaConst() {

	}

	public static String DIALOGUE_TYPE_RALVALIA = "Ralvalia";
	public static String DIALOGUE_TYPE_SCENARIO = "LocalScenario";
	public static String DIALOGUE_TYPE_STORY = "Story";
	public static String DIALOGUE_TYPE_MONO = "Mono";
    
	public static String RALVALIA_SCENARIO_TUTORIAL = "Tutorial";
}
