/*
 * Data types for branching spline paths. A path pairs a spline with the direction to travel it on
 * first visit, and the parameter subclass adds a parameter point on that spline. Every constructor
 * defaults the direction to Forwards unless a direction or flag is passed in.
 */
using UnityEngine;

/// <summary>
/// Base class for Branching splines, defining a spline and a start direction.
/// </summary>
[System.Serializable]
public class BranchingSplinePath
{
	#region Enums
	
	/// <summary>
	/// Path direction.
	/// </summary>
	public enum Direction
	{
		Forwards,
		Backwards
	}
	
	#endregion
	
	#region Fields
	
	public Spline spline;		// The spline to use
	public Direction direction; // The direction to travel the spline the first time.
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplinePath"/> class.
	/// </summary>
	protected BranchingSplinePath()
	{
		// Runs implicitly before the parameterless subclass constructor, which then sets the same
		// defaults again.
		spline = null;
		direction = Direction.Forwards;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplinePath"/> class, and assigns it a spline.
	/// </summary>
	/// <param name='spline'>
	/// The spline to use.
	/// </param> 
	public BranchingSplinePath(Spline spline)
	{
		this.spline = spline;
		direction = Direction.Forwards;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplinePath"/> class, and assigns it a spline and a way to travel down the spline.
	/// </summary>
	/// <param name='spline'>
	/// The spline to use.
	/// </param> 
	/// <param name='direction'>
	/// The direction ot use the first time this spline is visited.
	/// </param> 
	public BranchingSplinePath(Spline spline, Direction direction)
	{
		this.spline = spline;
		this.direction = direction;
	}
	
	#endregion
}

/// <summary>
/// Defines a spline and a starting and ending parameter.
/// </summary>
[System.Serializable]
public class BranchingSplineParameter : BranchingSplinePath
{
	#region Fields
	
	/// <summary>
	/// The parameter point.
	/// </summary>
	public float parameter;
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplineParameter"/> class.
	/// </summary>
	public BranchingSplineParameter()
	{
		// The base protected constructor has already set these values. Setting them here again
		// also fixes parameter at 0.
		spline = null;
		parameter = 0;
		direction = Direction.Forwards;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplineParameter"/> class, assigning it a spline and a parameter.
	/// </summary>
	/// <param name='spline'>
	/// The spline to use.
	/// </param>
	/// <param name='parameter'>
	/// The parameter point on the spline.
	/// </param>
	public BranchingSplineParameter(Spline spline, float parameter)
	{
		this.spline = spline;
		this.parameter = parameter;
		direction = Direction.Forwards;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BranchingSplineParameter"/> class, assigning it a spline and a parameter, and defining a direction.
	/// </summary>
	/// <param name='spline'>
	/// The spline to use.
	/// </param>
	/// <param name='parameter'>
	/// The parameter point on the spline.
	/// </param>
	/// <param name='forward'>
	/// If true, use proceed along the spline forwards; otherwise, backwards.
	/// </param>
	public BranchingSplineParameter(Spline spline, float parameter, bool forward)
	{
		this.spline = spline;
		this.parameter = parameter;
		// A true flag gives Forwards and a false flag gives Backwards. The Forward property reads
		// this value back.
		direction = forward ? Direction.Forwards : Direction.Backwards;
	}
	
	#endregion
	
	#region Properties
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="BranchingSplineParameter"/> should go forward on its spline.
	/// </summary>
	public bool Forward
	{
		// Derived from direction on every read, so it is never out of step with that field.
		get { return direction == Direction.Forwards; }
	}
	
	#endregion
}
