// Planet tile types of the menu's campaign map (the other indices of Planet.colors are colour slots only)
public enum TileType { Void = 0, Land = 3, Debris = 4, Special = 7 }

// Base types of a player's starting bases, in the order of the base editor's dropdown
public enum BaseType { Core, Colony, Defensive, Offensive }

// Building types, equal to BuildingData.type and the build-bar tab (-1 is neutral)
public enum BuildingType { Economy, Offensive, Defensive }
