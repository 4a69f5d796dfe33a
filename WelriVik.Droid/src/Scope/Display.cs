using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES30;
using System;
using Xamarin.Forms;

namespace WelriVik.Scope
{
	/// <summary>
	/// Grid that stacks an OpenGLView and two cursor text overlays in one cell. There is no render
	/// loop, so the view repaints only when ReDraw asks it to.
	/// </summary>
	public class Display : Grid
	{
		/// <summary> Defines whether the grid lines are solid or dashed. </summary>
		private enum LineStyle { Solid, Dashed } ;

		/// <summary> The OpenGL view to render to. </summary>
		private OpenGLView _openGLView;

		/// <summary> The current display properties. </summary>
		private DisplayProperties _displayProperties;

		/// <summary> The time and trace data to display. </summary>
		private TraceData _traceData;

		/// <summary> The number of X divisions. </summary>
		private uint _numXDivisions;

		/// <summary> The number of Y divisions. </summary>
		private uint _numYDivisions;

		/// <summary> The overlay that shows time measured on cursor 1. </summary>
		private TextOverlay cursor1Overlay;

		/// <summary> The overlay that shows time measured on cursor 2 and their time difference. </summary>
		private TextOverlay cursor2Overlay;

		/// <summary> Handle to the GL buffer that represents the vertical grid lines. </summary>
		private uint _verticalLineHandle;

		/// <summary> Handle to the GL buffer that represents the horizontal grid lines. </summary>
		private uint _horizontalLineHandle;

		/// <summary> Handle to the GL buffer that passes tex coords to the GL shader for grid lines. </summary>
		private uint _lineTexCoordHandle;

		/// <summary> Handles to the GL buffers that represent the trace values. </summary>
		private uint[] _traceValuesHandles;

		/// <summary> Handle to the GL buffer that represents  the time values. </summary>
		private uint _timeValuesHandle;

		/// <summary> The number of time values, also the number of values in each trace values. </summary>		
		private int _timeValuesCount;

		// Rendering constants.
		private const float _traceOffsetWidth = 3.0f;
		private const float _traceWidth = 5.0f;
		private const float _traceDepth = 0.5f;
		/// <summary>
		/// The dashed offset line drawn at each trace's zero level is split into this many dashes.
		/// </summary>
		private const uint _traceOffsetNumDashes = 20;

		/// <summary>
		/// Creates the display component.
		/// </summary>
		/// <param name="traceData">initial trace data.</param>
		/// <param name="displayProperties">initial display properties.</param>
		public Display(TraceData traceData, DisplayProperties displayProperties) {
			// Uses a default of 10 by 10 divisions.
			Init(traceData, displayProperties, 10, 10);
		}

		/// <summary>
		/// Creates the display component.
		/// </summary>
		/// <param name="traceData">initial trace data.</param>
		/// <param name="displayProperties">initial display properties.</param>
		/// <param name="numXDivisions">initial number of X divisions.</param>
		/// <param name="numYDivisions">initial number of Y divisions.</param>
		public Display(TraceData traceData, DisplayProperties displayProperties, uint numXDivisions, uint numYDivisions) {
			Init(traceData, displayProperties, numXDivisions, numYDivisions);
		}

		/// <summary>
		/// Initializes the display component with the specified values.
		/// </summary>
		/// <param name="traceData">initial trace data.</param>
		/// <param name="displayProperties">initial display properties.</param>
		/// <param name="numXDivisions">initial number of X divisions.</param>
		/// <param name="numYDivisions">initial number of Y divisions.</param>
		private void Init(TraceData traceData, DisplayProperties displayProperties, uint numXDivisions, uint numYDivisions) {
			_displayProperties = displayProperties;
			_traceData = traceData;
			_numXDivisions = numXDivisions;
			_numYDivisions = numYDivisions;

			// create the layout with a grid for OpenGL rendering and a coordinate overlay.
			RowDefinitions = new RowDefinitionCollection();
			// A single star-sized row and column, so the GL view and both overlays fill the same
			// cell. Children added later are drawn on top.
			ColumnDefinitions = new ColumnDefinitionCollection();
			RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

			// create the OpenGLView: it will request BeginDisplay, OnDisplay and EndDisplay calls.
			// We will override the OnDisplay to perform the OpenGL operations. It will only possible on Android devices.
			_openGLView = new OpenGLView() {
				HasRenderLoop = false,
			};

			// add it to the first grid row.
			SetRow(_openGLView, 0);
			SetColumn(_openGLView, 0);
			// The overlays are added after the GL view so their labels sit above the rendered
			// trace.
			Children.Add(_openGLView);

			// we're going to ignore the BeginDisplay and EndDisplay, since we will setup and draw all in this call.
			_openGLView.OnDisplay = (Rectangle windowRect) => {
				// All GL work happens from this callback, where the view's GL context is current.
				// Buffer creation and deletion must stay on this path.
				DrawGLWindow(windowRect);
			};

			// add overlays that will display the current timing of cursor 1 and 2.
			cursor1Overlay = new TextOverlay();
			cursor1Overlay.OverlayLabel = new Label();
			cursor1Overlay.OverlayLabel.TextColor = Color.Orange;
			cursor1Overlay.OverlayLabel.BackgroundColor = Color.Transparent;
			SetRow(cursor1Overlay, 0);
			SetColumn(cursor1Overlay, 0);
			Children.Add(cursor1Overlay);

			cursor2Overlay = new TextOverlay();
			cursor2Overlay.OverlayLabel = new Label();
			cursor2Overlay.OverlayLabel.TextColor = Color.Orange;
			cursor2Overlay.OverlayLabel.BackgroundColor = Color.Transparent;
			SetRow(cursor2Overlay, 0);
			SetColumn(cursor2Overlay, 0);
			Children.Add(cursor2Overlay);

			// The overlays are given text and position before the first frame, so
			// displayProperties must not be null here.
			setCursorOverlayPositionAndValue();
		}

		/// <summary> Set the waveform data and display properties and re-display. </summary>
		public void ReDraw(TraceData traceData, DisplayProperties displayProperties) {
			_traceData = traceData;
			// The new trace data is only stored here. DrawGLWindow uploads it on the next frame
			// and then drops the reference.
			ReDraw(displayProperties);
		}

		/// <summary> Set the display properties and re-display. </summary>
		public void ReDraw(DisplayProperties displayProperties) {
			_displayProperties = displayProperties;
			setCursorOverlayPositionAndValue();
			// With HasRenderLoop off, nothing is redrawn unless Display() is requested.
			_openGLView.Display();
		}



		#region 2D Overlay

		/// <summary>
		/// Set the cursor's label value and 2D overlay position (position is needed to redisplay overlay after pan/zoom).
		/// </summary>
		/// <param name="cursorOverlay">the label overlay.</param>
		/// <param name="cursorXPos">the cursor x position.</param>
		/// <param name="timeWindow">the time window.</param>
		private void SetCursorValue(TextOverlay cursorOverlay, float cursorXPos, Range timeWindow) {
			// Maps a cursor fraction to a time. For example, Start 0.002 s, Length 0.01 s and
			// position 0.25 give 0.002 + 0.0025 = 0.0045 s.
			float timeValue = timeWindow.Start + timeWindow.Length * cursorXPos;
			cursorOverlay.OverlayLabel.Text = timeValue.ToString() + "s";
		}

		/// <summary>
		/// Sets the cursor's 2D overlay position.
		/// </summary>
		/// <param name="cursorOverlay">the label overlay.</param>
		/// <param name="cursorXPos">the cursor x position.</param>
		/// <param name="verticaAnchor">the vertical anchor for the overlay..</param>
		private void SetCursorPosition(TextOverlay cursorOverlay, float cursorXPos, TextOverlay.VerticalSide verticaAnchor) {
			// The label is anchored to the nearer edge so it stays on screen. PosX is measured
			// from that edge: a cursor at 0.8 anchors right with PosX 0.2.
			if(cursorXPos >= 0.5f) {
				cursorOverlay.HorizontalAnchor = TextOverlay.HorizontalSide.Right;
				cursorOverlay.PosX = 1.0f - cursorXPos;
			}
			else {
				cursorOverlay.HorizontalAnchor = TextOverlay.HorizontalSide.Left;
				cursorOverlay.PosX = cursorXPos;
			}

			cursorOverlay.VerticalAnchor = verticaAnchor;
			cursorOverlay.PosY = 0.0f;
		}

		/// <summary>
		/// Set the cursor's 2D overlay position and names.
		/// </summary>
		private void setCursorOverlayPositionAndValue() {
			// set positions.
			SetCursorPosition(cursor1Overlay, _displayProperties.Cursor1Pos, TextOverlay.VerticalSide.Top);
			// Cursor 1 is labelled at the top and cursor 2 at the bottom, so the labels do not
			// overlap when the cursors are close together.
			SetCursorPosition(cursor2Overlay, _displayProperties.Cursor2Pos, TextOverlay.VerticalSide.Bottom);

			// set the new values.
			float cursor1time = _displayProperties.TimeWindow.Start + _displayProperties.TimeWindow.Length * _displayProperties.Cursor1Pos;
			float cursor2time = _displayProperties.TimeWindow.Start + _displayProperties.TimeWindow.Length * _displayProperties.Cursor2Pos;
			// Signed value. It is negative when cursor 2 lies left of cursor 1.
			float differenceTime = cursor2time - cursor1time;

			// The delta is shown only on the cursor 1 label. Both numbers are formatted with the
			// current culture.
			cursor1Overlay.OverlayLabel.Text = cursor1time.ToString() + "s\nΔ" + differenceTime + "s";
			cursor2Overlay.OverlayLabel.Text = cursor2time.ToString() + "s";
		}

		#endregion 2D Overlay


		#region OpenGL Rendering

		/// <summary>
		/// <para> Main drawing function when Display.OnDisplay is called. </para>
		/// <para> It performs the following steps:
		/// <list type="number">
		/// <item><description> Sets up the view and projection matrix based on the time window of interest. </description></item>
		/// <item><description> Sets up a persistent GL buffer for the vertical and horizontal grid lines. </description></item>
		/// <item><description> Creates GL buffers from trace data inside a local class instance.</description></item>
		/// <item><description> Draws the grid lines. </description></item>
		/// <item><description> Draws the traces. </description></item>
		/// <item><description> Draws the cursors. </description></item>
		/// </list>
		/// </para>
		/// </summary>
		private void DrawGLWindow(Rectangle windowRect) {
			// STEP 1a: Setup the persistent buffers for the grid lines, if we haven't done so already.
			// The coordinate system for the grid works like this:
			// Vertical lines go from (0, 0) to (0, numYDivisions).
			// Horizontal lines go from (0, 0) to (numXDivisions, 0).
			if(_verticalLineHandle == 0) {
				// A zero handle means the grid buffers do not exist yet, either on the first frame
				// or after Clean. The buffers capture the division counts at the moment they are
				// created.
				CreatePersistentGLBuffers();
			}

			// STEP 1b: Setup trace buffers from local copy of trace data.
			if(_traceData != null) {
				// The previous trace buffers are deleted before the new ones replace their
				// handles, so no GL buffers are orphaned.
				CleanTraceDataGLBuffers();
				CreateTraceDataGLBuffers(_traceData.Times, _traceData.TraceValues);
				// Clearing the reference means each data set is uploaded once. Later frames reuse
				// the GL buffers until ReDraw supplies new data.
				_traceData = null;
			}

			// STEP 1c: Prepare for alpha color blending when we draw the traces and labels.
			GL.Enable(EnableCap.Blend);
			// Standard alpha blending. The grid's 0.5 alpha depends on it to appear translucent.
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

			// STEP 2: Clear the screen with a black color buffer.
			GL.ClearColor(red: 0.0f, green: 0.0f, blue: 0.0f, alpha: 1.0f);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

			// STEP 3a: Set the viewport.
			float screenScale = 1.0f;
			// With a scale of 1 the viewport is sized in windowRect units.
			GL.Viewport(0, 0, (int)(windowRect.Width * screenScale), (int)(windowRect.Height * screenScale));

			// STEP 3b: Create a matrix for projection depending on the range we want to display.
			Matrix4 viewProjectionMatrixXY = CreateViewProjectionMatrix(_displayProperties.TimeWindow, new Range(0, _numYDivisions));

			// Draw traces.
			for(int traceIndex = 0; _traceValuesHandles != null && traceIndex < _traceValuesHandles.Length; traceIndex++) {
				if(_displayProperties.TraceProperties[traceIndex].Visible) {
					Matrix4 modelMatrixScale = Matrix4.Scale(1.0f, _displayProperties.TraceProperties[traceIndex].Scale, 1.0f);
					Matrix4 modelMatrixTranslate = Matrix4.CreateTranslation(0.0f, _displayProperties.TraceProperties[traceIndex].Offset, 0.0f);
					// In OpenTK's row-vector order the scale is applied first, then the
					// translation: y' = y * Scale + Offset. A value of 2 with Scale 0.5 and Offset
					// 3 lands at 4 divisions.
					Matrix4 modelMatrix = Matrix4.Mult(modelMatrixScale, modelMatrixTranslate);

					// X comes straight from the time values, because this projection spans the
					// TimeWindow in seconds.
					DrawTrace(_traceValuesHandles[traceIndex], _timeValuesCount, modelMatrix, viewProjectionMatrixXY, _displayProperties.TraceProperties[traceIndex].Color, _traceDepth, _traceWidth);
				}
			}

			// Create a matrix for projection depending on for grid lines and labels.
			Matrix4 viewProjectionMatrixXYGrid = CreateViewProjectionMatrix(new Range(0, _numXDivisions), new Range(0, _numYDivisions));

			// Draw the channel offset lines (dashed lines).
			for(int traceIndex = 0; _traceValuesHandles != null && traceIndex < _traceValuesHandles.Length; traceIndex++) {
				// An offset line is drawn for every trace, including hidden ones, at the trace's
				// Offset in Y division units.
				float traceOffset = _displayProperties.TraceProperties[traceIndex].Offset;
				Matrix4 modelMatrix = Matrix4.CreateTranslation(0.0f, traceOffset, 0.0f);
				Draw2DDashedLine(_horizontalLineHandle, modelMatrix, viewProjectionMatrixXYGrid, _displayProperties.TraceProperties[traceIndex].Color, _traceDepth, _traceOffsetWidth, _traceOffsetNumDashes);
			}

			// STEP 4: Draw grid lines.
			Color4 gridLineColor = new Color4(1.0f, 1.0f, 1.0f, 0.5f);
			float gridLineDepth = 0.5f;
			float gridLineWidth = 1.0f;
			uint gridLineNumDashes = 50;

			// Starting at 1 and stopping before the count skips the outer edges. Ten divisions
			// give nine interior lines.
			for(int x = 1; x < _numXDivisions; x++) {
				Matrix4 matrix = Matrix4.CreateTranslation(x, 0.0f, 0.0f);
				Draw2DDashedLine(_verticalLineHandle, matrix, viewProjectionMatrixXYGrid, gridLineColor, gridLineDepth, gridLineWidth, gridLineNumDashes);
			}

			for(int y = 1; y < _numYDivisions; y++) {
				Matrix4 matrix = Matrix4.CreateTranslation(0.0f, y, 0.0f);
				Draw2DDashedLine(_horizontalLineHandle, matrix, viewProjectionMatrixXYGrid, gridLineColor, gridLineDepth, gridLineWidth, gridLineNumDashes);
			}

			// STEP 5: Draw the cursors.
			{
				// The cursor position is a 0..1 fraction of the width. With 10 divisions, 0.5
				// places the line at x = 5.
				Matrix4 matrix = Matrix4.CreateTranslation(_numXDivisions * _displayProperties.Cursor1Pos, 0.0f, 0.0f);
				Draw2DDashedLine(_verticalLineHandle, matrix, viewProjectionMatrixXYGrid, Color4.Orange, 0.5f, 5.0f, 30);
			}

			{
				Matrix4 matrix = Matrix4.CreateTranslation(_numXDivisions * _displayProperties.Cursor2Pos, 0.0f, 0.0f);
				Draw2DDashedLine(_verticalLineHandle, matrix, viewProjectionMatrixXYGrid, Color4.Orange, 0.5f, 5.0f, 30);
			}
		}

		/// <summary>
		/// Sets up common bindings for all 2D shaders.
		/// </summary>
		/// <param name="program">the program to use.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		private void DrawCommon(Program program, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth) {
			GL.UseProgram(program.ProgramHandle);
			// Model first, then view-projection, which matches OpenTK's row-vector convention.
			Matrix4 MVPMatrix = Matrix4.Mult(modelMatrix, viewProjectionMatrix);
			GL.UniformMatrix4(program.MVPMatrixHandle, false, ref MVPMatrix);
			GL.Uniform4(program.ColorHandle, color);
			GL.Uniform1(program.DepthHandle, depth);
		}

		/// <summary>
		/// Draws a 2D dashed line from described with 2 vertices in a GL buffer.
		/// </summary>
		/// <param name="lineHandle">the GL buffer handle holding 2 vertex positions for the line.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		/// <param name="width">the drawing thickness.</param>
		/// <param name="numDashes">the number of dashes to draw.</param>
		private void Draw2DDashedLine(uint lineHandle, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth, float width, uint numDashes) {
			StripedColorProgram program = (StripedColorProgram)ProgramLibrary.GetProgram(ProgramLibrary.ProgramType.StripedColor);
			DrawCommon(program, modelMatrix, viewProjectionMatrix, color, depth);

			GL.LineWidth(width);

			// n dashes with n - 1 gaps between them make 2n - 1 sections. For example, 20 dashes
			// give 39.
			float lineSections = numDashes * 2 - 1.0f;
			GL.Uniform1(program.NumLineSectionsHandle, lineSections);

			int positionXYHandle = program.PositionXYHandle;
			int texCoordHandle = program.TexCoordHandle;

			// Bind buffers
			GL.BindBuffer(BufferTarget.ArrayBuffer, lineHandle);
			// Positions are packed as tight x,y float pairs, which is why the stride is 0.
			GL.VertexAttribPointer(positionXYHandle, 2, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(positionXYHandle);

			GL.BindBuffer(BufferTarget.ArrayBuffer, _lineTexCoordHandle);
			// Each vertex takes one tex coord from the shared {0, 1} buffer. That is why every
			// line buffer drawn here must hold exactly two vertices.
			GL.VertexAttribPointer(texCoordHandle, 1, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(texCoordHandle);

			// Unbind buffer
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			// Draw
			GL.DrawArrays((All)BeginMode.LineStrip, 0, 2);

			// Called here or drawing gets artefacts
			GL.Finish();

			// Disable vertex arrays.
			GL.DisableVertexAttribArray(positionXYHandle);
			// The attributes are disabled so that the next program drawn does not read these
			// arrays.
			GL.DisableVertexAttribArray(texCoordHandle);
		}

		/// <summary>
		/// Draws a 2D triangle strip described with a list of vertices in a GL buffer.
		/// </summary>
		/// <param name="triangleHandle">the GL buffer handle holding 4 vertex positions for the triangle strip.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		/// <param name="width">the drawing thickness.</param>
		private void Draw2DTriangleStrip(uint triangleHandle, int count, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth, float width) {
			// count is the number of x,y vertices in the buffer, not the number of floats.
			SolidColorProgram program = (SolidColorProgram)ProgramLibrary.GetProgram(ProgramLibrary.ProgramType.SolidColor);
			DrawCommon(program, modelMatrix, viewProjectionMatrix, color, depth);

			GL.LineWidth(width);

			int positionXYHandle = program.PositionXYHandle;

			// Bind buffers.
			GL.BindBuffer(BufferTarget.ArrayBuffer, triangleHandle);
			GL.VertexAttribPointer(positionXYHandle, 2, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(positionXYHandle);

			// Unbind buffers.
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			// Draw
			GL.DrawArrays((All)BeginMode.TriangleStrip, 0, count);

			// Called here or drawing gets artefacts
			GL.Finish();

			// Disable vertex arrays.
			GL.DisableVertexAttribArray(positionXYHandle);
		}

		/// <summary>
		/// Draws a trace described by an x- and y-vertices in GL buffers.
		/// </summary>
		/// <param name="traceHandle">the GL buffer with trace y values.</param>
		/// <param name="count">the number of x- and y-vertices.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		/// <param name="width">the drawing thickness.</param>
		private void DrawTrace(uint traceHandle, int count, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth, float width) {
			TraceProgram program = (TraceProgram)ProgramLibrary.GetProgram(ProgramLibrary.ProgramType.Trace);
			DrawCommon(program, modelMatrix, viewProjectionMatrix, color, depth);

			GL.LineWidth(width);

			int positionXHandle = program.PositionXHandle;
			int positionYHandle = program.PositionYHandle;

			// Bind buffers
			GL.BindBuffer(BufferTarget.ArrayBuffer, _timeValuesHandle);
			// X is read from the shared time buffer and Y from the trace buffer, one float each.
			// Every trace buffer must hold at least _timeValuesCount floats.
			GL.VertexAttribPointer(positionXHandle, 1, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(positionXHandle);

			GL.BindBuffer(BufferTarget.ArrayBuffer, traceHandle);
			GL.VertexAttribPointer(positionYHandle, 1, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(positionYHandle);

			// Unbind buffer
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			// Draw
			GL.DrawArrays((All)BeginMode.LineStrip, 0, count);

			// Called here or drawing gets artefacts
			GL.Finish();

			// Disable vertex arrays.
			GL.DisableVertexAttribArray(positionXHandle);
			GL.DisableVertexAttribArray(positionYHandle);
		}

		/// <summary>
		/// Draws a 2D line strip described with a list of vertices in a GL buffer.
		/// </summary>
		/// <param name="lineHandle">the GL buffer handle holding vertex positions for the line strip.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		/// <param name="width">the drawing thickness.</param>
		private void Draw2DSolidLineStrip(uint lineHandle, int count, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth, float width) {
			SolidColorProgram program = (SolidColorProgram)ProgramLibrary.GetProgram(ProgramLibrary.ProgramType.SolidColor);
			DrawCommon(program, modelMatrix, viewProjectionMatrix, color, depth);

			GL.LineWidth(width);

			int positionXYHandle = program.PositionXYHandle;

			// Bind buffers.
			GL.BindBuffer(BufferTarget.ArrayBuffer, lineHandle);
			GL.VertexAttribPointer(positionXYHandle, 2, VertexAttribPointerType.Float, false, 0, 0);
			GL.EnableVertexAttribArray(positionXYHandle);

			// Unbind buffers.
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			// Draw
			GL.DrawArrays((All)BeginMode.LineStrip, 0, count);

			// Called here or drawing gets artefacts
			GL.Finish();

			// Disable vertex arrays.
			GL.DisableVertexAttribArray(positionXYHandle);
		}

		/// <summary>
		/// Draws a 2D straight line segment described with 2 vertices in a GL buffer.
		/// </summary>
		/// <param name="lineHandle">the GL buffer handle holding 2 vertex positions for the line.</param>
		/// <param name="modelMatrix">the model matrix.</param>
		/// <param name="viewProjectionMatrix">the view projection matrix.</param>
		/// <param name="color">the drawing color.</param>
		/// <param name="depth">the depth value.</param>
		/// <param name="width">the drawing thickness.</param>
		private void Draw2DSolidLine(uint lineHandle, Matrix4 modelMatrix, Matrix4 viewProjectionMatrix, Color4 color, float depth, float width) {
			Draw2DSolidLineStrip(lineHandle, 2, modelMatrix, viewProjectionMatrix, color, depth, width);
		}

		/// <summary>
		/// Creates a view projection matrix to view everything in the described x- and y-ranges
		/// </summary>
		/// <param name="rangeX">the x-range to display.</param>
		/// <param name="rangeY">the y-range to display.</param>
		/// <returns>the created matrix.</returns>
		private Matrix4 CreateViewProjectionMatrix(Range rangeX, Range rangeY) {
			float centerX = rangeX.Start + rangeX.Length / 2.0f;
			float centerY = rangeY.Start + rangeY.Length / 2.0f;
			// The camera sits at z = 10 looking down at the range centre. Objects at z = 0 fall
			// between the near plane (0.1) and the far plane (100).
			Matrix4 viewMatrix = Matrix4.LookAt(eye: new Vector3(centerX, centerY, 10.0f), target: new Vector3(centerX, centerY, 0.0f), up: new Vector3(0.0f, 1.0f, 0.0f));
			// The projection width and height equal the range lengths, so the range fills the
			// viewport exactly: 0..10 maps edge to edge around x = 5. Both lengths must be
			// non-zero.
			Matrix4 projectionMatrix = Matrix4.CreateOrthographic(rangeX.Length, rangeY.Length, 0.1f, 100.0f);
			return Matrix4.Mult(viewMatrix, projectionMatrix);
		}

		#endregion // OpenGL Rendering


		#region GL Buffer Creation

		/// <summary>
		/// Creates two persistent GL buffers for vertical and horizontal grid lines.
		/// </summary>
		private void CreatePersistentGLBuffers() {
			// A full-height line at x = 0. The model matrix shifts it sideways for each grid line
			// and cursor.
			_verticalLineHandle = CreateGLBuffer(new float[] { 0, 0, 0, _numYDivisions });
			// A full-width line at y = 0. The model matrix shifts it up for each grid line and
			// offset line.
			_horizontalLineHandle = CreateGLBuffer(new float[] { 0, 0, _numXDivisions, 0 });
			// Tex coords run from 0 at the start to 1 at the end, giving the position along the
			// line for dashing.
			_lineTexCoordHandle = CreateGLBuffer(new float[] { 0.0f, 1.0f });
		}

		/// <summary>
		/// Cleans the persistent GL buffers.
		/// </summary>
		private void CleanPersistentGLBuffers() {
			DeleteGLBuffer(_verticalLineHandle);
			// Resetting to zero makes the next frame rebuild these buffers.
			_verticalLineHandle = 0;
			DeleteGLBuffer(_horizontalLineHandle);
			_horizontalLineHandle = 0;
			DeleteGLBuffer(_lineTexCoordHandle);
			_lineTexCoordHandle = 0;
		}

		/// <summary>
		/// Creates GL buffers out of the local copy of trace data instance.
		/// </summary>
		/// <param name="times">the trace x values.</param>
		/// <param name="traceValues">the trace y values.</param>
		private void CreateTraceDataGLBuffers(float[] times, float[][] traceValues) {
			_timeValuesHandle = CreateGLBuffer(times);
			// This count is the number of vertices drawn for every trace.
			_timeValuesCount = times.Length;

			_traceValuesHandles = new uint[traceValues.Length];

			for(int traceIndex = 0; traceIndex < traceValues.Length; traceIndex++) {
				_traceValuesHandles[traceIndex] = CreateGLBuffer(traceValues[traceIndex]);
			}
		}

		/// <summary>
		/// Cleans the GL buffers of the trace data instance.
		/// </summary>
		private void CleanTraceDataGLBuffers() {
			DeleteGLBuffer(_timeValuesHandle);
			_timeValuesHandle = 0;

			if(_traceValuesHandles != null) {
				for(int traceIndex = 0; traceIndex < _traceValuesHandles.Length; traceIndex++) {
					DeleteGLBuffer(_traceValuesHandles[traceIndex]);
				}
			}

			// Null marks that no trace buffers exist until new data is uploaded.
			_traceValuesHandles = null;
		}

		/// <summary>
		/// Creates a GL array buffer out of the specified float array.
		/// </summary>
		/// <param name="floatBuffer">the buffer to create the GL buffer from.</param>
		/// <returns>the GL buffer handle.</returns>
		private uint CreateGLBuffer(float[] floatBuffer) {
			uint bufferHandle;
			GL.GenBuffers(1, out bufferHandle);

			// A zero handle is returned unchanged when generation fails, and DeleteGLBuffer
			// ignores it.
			if(bufferHandle > 0) {
				GL.BindBuffer(BufferTarget.ArrayBuffer, bufferHandle);
				unsafe {
					// fixed pins the array while GL copies it. The size is in bytes: four floats
					// are 16 bytes.
					fixed(float* ptrBuffer = floatBuffer) {
						GL.BufferData((All)BufferTarget.ArrayBuffer, (IntPtr)(sizeof(float) * floatBuffer.Length), (IntPtr)ptrBuffer, (All)BufferUsage.StaticDraw);
					}
				}
				GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
			}

			return bufferHandle;
		}

		/// <summary>
		/// Deletes the GL buffer if it is not nil.
		/// </summary>
		/// <param name="bufferHandle">the GL buffer handle.</param>
		private void DeleteGLBuffer(uint bufferHandle) {
			// Zero is never a real GL buffer name, so it is skipped.
			if(bufferHandle != 0) {
				GL.DeleteBuffers(1, ref bufferHandle);
			}
		}

		#endregion // Buffer Creation

		/// <summary>
		/// Cleans any allocated GL resources.
		/// </summary>
		public void Clean() {
			// Deleting GL objects needs the context that created them, so call this while it is
			// current.
			CleanPersistentGLBuffers();
			CleanTraceDataGLBuffers();
			ProgramLibrary.Clean();
		}
	}
}
