// LevelGameMode is another name of GameMode.
global using LevelGameMode = GameMode;
