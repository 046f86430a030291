// The game names the toolkit's GlobalSingletonBehaviour<T> without its namespace: one class serves both.
global using Beldero.ToolKit.AdMob;
