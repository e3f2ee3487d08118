// Stand-in for Telerik UI for Blazor's enums in Telerik.Blazor, with the members the client uses.
namespace Telerik.Blazor;

public enum GridFilterMode { None, FilterRow, FilterMenu }

public enum GridEditMode { None }

public enum GridSelectionMode { None, Multiple }

public enum PagerInputType { Buttons, Input }

public enum PagerPosition { Bottom, Top }

public enum ColumnTextAlign { Left = 0, Center = 1, Right = 2 }

public enum RenderingMode { SVG }
