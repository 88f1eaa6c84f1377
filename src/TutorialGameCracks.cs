/*
 * Uses only the single-cloud steps, and the manager starts it when a crack shows.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameCracks : TutorialGameSingleCloudBase
{

}
