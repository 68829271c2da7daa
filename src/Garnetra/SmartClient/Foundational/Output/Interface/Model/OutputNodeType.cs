namespace Garnetra.SmartClient.Foundational.Output.Interface.Model
{
    /// <summary>
    /// The output node type.
    /// </summary>
	public enum OutputNodeType
	{
		/// <summary>
		/// The module output
		/// </summary>
		ModuleNode,

		/// <summary>
		/// The simulation output
		/// </summary>
		SimulationNode,

		/// <summary>
		/// The summary page
		/// </summary>
		PlotSummaryNode,

		/// <summary>
		/// The plot page
		/// </summary>
		PlotNode,

		/// <summary>
		/// The Plot page with summary sub page
		/// </summary>
		PlotNodeWithSummarySubNodes,

		/// <summary>
		/// The export output
		/// </summary>
		ExportNode,

		/// <summary>
		/// The exported spread page
		/// </summary>
		SpreadNode,

		/// <summary>
		/// The exported WS page
		/// </summary>
		WorksheetNode,

		/// <summary>
		/// The exported Word page
		/// </summary>
		WordNode,
	}
}
