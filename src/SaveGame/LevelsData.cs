// The level data is the JSON tree that LevelDataController reads (DordaTo.gameLevels, an object):
// the save areas name it LevelsData and LevelsJSONDataController.
global using LevelsData = System.Object;
global using LevelsJSONDataController = System.Object;
