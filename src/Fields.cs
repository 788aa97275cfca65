/// <summary>
/// Declares the shared enumerations used as settings by the program's components. Each member has
/// an explicit integer value, and Unity stores a serialized enum field by that number, so saved
/// scenes and prefabs depend on the numbers and not on the names. Several enums repeat the same
/// members with the same numbers: the five path types, the two recognition lists, and the spawn and
/// respawn conditions. A cast between two of these keeps its meaning only while they stay aligned.
/// DamageType travels inside DamageInfo, with Strike sent by MeleeStrike and Bullet sent by
/// UniversalBullet.
/// </summary>
[System.Serializable]
public enum ActionType {
/// <summary>
/// Stored fields hold these numbers, so a new action belongs at the end as 44, after SetTime, to
/// keep existing numbers pointing at the same action.
/// </summary>
PlayAudio=0,
StopAudio=1,
AudioPlayStopTrigger=2,
AudioPlayPauseTrigger=3,
AudioChangeVolTrigger=4,
PlayAnimation=5,
StopAnimation=6,
AnimationPlayStopTrigger=7,
SetActive=8,
SetInactive=9,
ActiveInactiveTrigger=10,
BroadcastMsgDetonate=11,
DestroyObject=12,
InfoText=13,
GameOver=14,
PlayIntroMovie=15,
PlayIntroCamera=16,
OpenLevelStatusGate=17,
AnimatedCamera=18,
LevelCompleted=19,
SetNewRadarTarget=20,
ActivateQuest=21,
CompleteQuest=22,
PlayerHungerOn=23,
PlayerHungerOff=24,
SetRecruitNumber=25,
SetMaxLevelFriends=26,
SetMaxLevelEnemies=27,
BroadcastMessage=28,
AddLevelScore=29,
QuestCompletedMusic=30,
NewLevelTask=31,
SetDefaultTask=32,
CavesOn=33,
CavesOff=34,
InHouseOn=35,
InHouseOff=36,
SetAIZone=37,
SetPlayerAsEnemyForRespawn=38,
OpenDoors=39,
CloseDoors=40,
DoorsUseTrigger=41,
RestartRespawn=42,
SetTime=43 }
[System.Serializable]
public enum AnimalPathType {
None=0,
Internal=1,
AStar=2 }
[System.Serializable]
public enum AvatarPose {
Stand=0,
StandAim=1,
Crouch=2,
CrouchAim=3,
Idle=4,
Idle2=5,
Idle3=6 }
[System.Serializable]
public enum BombType {
ActivateBomb=0,
DeactivateBomb=1 }
[System.Serializable]
public enum BurstMode {
Single=0,
Burst=1,
Auto=2 }
[System.Serializable]
public enum DamageType {
/// <summary>
/// Of these values, only Strike and Bullet are sent by the weapon scripts in this document.
/// </summary>
Strike=0,
Bullet=1,
Explosion=2,
Water=3,
Fall=4 }
[System.Serializable]
public enum EnemyPathType {
None=0,
Internal=1,
AStar=2 }
[System.Serializable]
public enum FootprintsType {
Blood=0,
Water=1 }
[System.Serializable]
public enum FriendlyPathType {
None=0,
Internal=1,
AStar=2 }
[System.Serializable]
public enum GameType {
/// <summary>
/// A newly added field defaults to 0, so an unset game type reads as Undefined.
/// </summary>
Undefined=0,
FirstPerson=1,
ThirdPerson=2 }
[System.Serializable]
public enum GateType {
GateOff=0,
AllEnemiesKilled=1,
AllItemsFound=2,
AllDoorsOpened=3,
AllObjectsDestroyed=4 }
[System.Serializable]
public enum IntroType {
NoIntro=0,
IntroMovie=1,
IntroCamera=2 }
[System.Serializable]
public enum JoystickType {
Joystick=0,
TouchPad=1,
Button=2,
SwipeLeft=3,
SwipeRight=4,
SwipeUp=5,
SwipeDown=6 }
[System.Serializable]
public enum KeyType {
/// <summary>
/// FirstKey to ThirdKey are 0 to 2 here but 2 to 4 in PickupType, so a plain cast between the two
/// enums changes the key.
/// </summary>
FirstKey=0,
SecondKey=1,
ThirdKey=2,
AnotherInventory=3 }
[System.Serializable]
public enum MaterialType {
RendererMaterial=0,
ProjectorMaterial=1 }
[System.Serializable]
public enum MovementTransferOnJump {
None=0,
InitTransfer=1,
PermaTransfer=2,
PermaLocked=3 }
[System.Serializable]
public enum Pages {
None=0,
Main=1,
LoadLevels=2,
Options=3,
Credits=4 }
[System.Serializable]
public enum PathType {
/// <summary>
/// Same members and numbers as AnimalPathType, EnemyPathType, FriendlyPathType and VehiclePathType.
/// </summary>
None=0,
Internal=1,
AStar=2 }
[System.Serializable]
public enum PickupType {
Ammo=0,
Weapon=1,
FirstKey=2,
SecondKey=3,
ThirdKey=4,
Score=5,
Life=6,
Health=7,
HealthBag=8,
Food=9,
Item=10,
Drugs=11,
Armor=12 }
[System.Serializable]
public enum PrefabRecognition {
Auto=0,
Enemy=1,
Friend=2,
Neutral=3 }
[System.Serializable]
public enum QuestState {
NotActivated=0,
Activated=1,
Completed=2,
Done=3 }
[System.Serializable]
public enum RadarSnap {
Top=0,
Bottom=1 }
[System.Serializable]
public enum Recognition {
Auto=0,
Enemy=1,
Friend=2,
Neutral=3 }
[System.Serializable]
public enum RespawnIf {
/// <summary>
/// Matches SpawnIf member for member, from 0 to 8.
/// </summary>
AllCases=0,
PlayerHasFirstKey=1,
PlayerUsedFirstKey=2,
PlayerHasSecondKey=3,
PlayerUsedSecondKey=4,
PlayerHasThirdKey=5,
PlayerUsedThirdKey=6,
ItemFound=7,
SpecificTime=8 }
[System.Serializable]
public enum ShopPage {
Start=0,
Buy=1,
Sell=2 }
[System.Serializable]
public enum SpawnIf {
AllCases=0,
PlayerHasFirstKey=1,
PlayerUsedFirstKey=2,
PlayerHasSecondKey=3,
PlayerUsedSecondKey=4,
PlayerHasThirdKey=5,
PlayerUsedThirdKey=6,
ItemFound=7,
SpecificTime=8 }
[System.Serializable]
public enum Target {
CameraAimTarget=0,
CameraFixedTarget=1,
CustomTarget=2,
EnemyWeapon=3 }
[System.Serializable]
public enum TriggerType {
/// <summary>
/// The key conditions follow the same has/used order as in SpawnIf but are shifted.
/// PlayerHasFirstKey is 7 here and 1 there, so casting between the two enums does not carry the
/// condition over.
/// </summary>
ActionKey=0,
OnCollide=1,
FromStart=2,
OnDamage=3,
OnDetonate=4,
OnDisable=5,
ItemFound=6,
PlayerHasFirstKey=7,
PlayerUsedFirstKey=8,
PlayerHasSecondKey=9,
PlayerUsedSecondKey=10,
PlayerHasThirdKey=11,
PlayerUsedThirdKey=12,
PlayerDetectedEnemy=13,
OnSetActive=14,
AllSpawnEnemiesKilled=15,
OnQuestActivate=16,
OnQuestComplete=17,
OnStartQuestNumber=18,
OnPlayerDeath=19,
OnGamePaused=20,
OnNextDayStarted=21 }
[System.Serializable]
public enum VehiclePathType {
None=0,
Internal=1,
AStar=2 }
[System.Serializable]
public enum WhenGameOver {
RestartLevelMenu=0,
GoToMainMenu=1 }
