/*
 * Draws an interactive CIE 1976 u'v' chromaticity chart in a WinForms user control. RepaintGraph
 * renders the coloured chart region pixel by pixel into a cached base bitmap, then composites the
 * optional overlays over it into BackgroundImage: locus edges, wavelength ticks, the Planckian
 * locus with temperature ticks, user polygons called vectors, a gamut triangle, axes and grid. All
 * drawing shares one mapping between the visible u'/v' window (GraphData_*) and the pixel plot
 * rectangle (Graph_*). RepaintGraph recomputes that mapping only while rebuilding the base, so
 * zoom, resize, colour and font changes set flagRedrawbmpDiagram before calling it. Markers are
 * child Label controls kept in step with parallel arrays and found in the control collection by
 * the name "Marker"+index. Mouse handlers drive a crosshair with live coordinates, drag and wheel
 * zoom, and a Ctrl-started distance measurement, all drawn by the Paint handler over the cached
 * image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using LockBitmapLib;
using System.Drawing.Imaging;
using System.Threading;
namespace CIE1976chartLib
{
    [ToolboxBitmap(typeof(CIE1976chartCtl),"logo_UpVpchart")]
	public partial class CIE1976chartCtl : UserControl
	{
                #region "Global Variables"

        /// <summary>
        /// Stays false until the Load handler runs. While it is false RepaintGraph returns at once,
        /// so property setters called during initialisation draw nothing and leave the base-rebuild
        /// flag set for the first real paint.
        /// </summary>
        private bool fControlLoaded = false;
        

        //Graphic variables
        protected bool vShowWavelengths;
        /// <summary>
        /// The Show flags only choose which overlays RepaintGraph composes onto the cached base
        /// layer. Toggling one through its property recomposes the image without recomputing the
        /// expensive per-pixel diagram.
        /// </summary>
        protected bool vShowEdges;
        protected bool vShowPlanckianLocus;
        protected bool vShowVectors;
        /// <summary>
        /// Read in both stages of RepaintGraph: the grid is painted into the base bitmap before the
        /// coloured pixels, and painted again in the overlay pass after the margins are cleared, so
        /// it also shows over the coloured region.
        /// </summary>
        protected bool vShowGrid = true;
        /// <summary>
        /// Backs the overridden BackColor property. It fills the base bitmap, fills the margins
        /// cleared by DrawClearDiagramOutbounds, and its brightness decides whether the watermark
        /// text is drawn lighter or darker.
        /// </summary>
        protected Color vBackColor = SystemColors.Control;
        protected Color vForeColor = Color.FromArgb(80, 80, 80);
        protected Color vGridColor = Color.FromArgb(190, 190, 190);
        protected Color vPlanckianLocusColor = Color.Ivory;
        /// <summary>
        /// Measures and draws the axis labels. Its measured width and height set the plot margins
        /// in RepaintGraph, so a larger font shrinks the plot area; Dispose releases it.
        /// </summary>
        protected Font vTextFont = new Font("Arial", 8, FontStyle.Regular);
        /// <summary>
        /// When true, AddMarker and EditMarker move a point that lies outside the chart onto its
        /// boundary through GetCoorOnDiagram. The point (0,0) is exempt and is stored as given.
        /// </summary>
        protected bool vLimitCoordinates= true;

        /// <summary>
        /// Last seen value of Enabled, so OnEnabledChanged repaints only on a real change and
        /// ignores repeated notifications.
        /// </summary>
        bool EnabledPrev;
        /// <summary>
        /// Graph_Xpos, Graph_Ypos, Graph_Width and Graph_Height give the plot rectangle in client
        /// pixels, set from the label font size during a base rebuild. Every u'v'-to-pixel mapping
        /// uses x = Graph_Xpos + (u' - GraphData_Upini) * Graph_Width / (GraphData_Upend -
        /// GraphData_Upini), with y measured upward from Graph_Ypos + Graph_Height.
        /// </summary>
        private float Graph_Xpos;
        private float Graph_Ypos;
        private float Graph_Width;
        private float Graph_Height;
        /// <summary>
        /// The four GraphData fields hold the visible u' and v' window. Both axes start at 0..0.7,
        /// and only the zoom handlers, ZoomOut and SetZoom change them. Every mapping divides by
        /// their spans, so each window needs a non-zero extent.
        /// </summary>
        private float GraphData_Upini;
        private float GraphData_Upend = 0.7f;
        private float GraphData_Vpini;
        private float GraphData_Vpend = 0.7f;
        /// <summary>
        /// Chart coordinates of the last mouse press or release, computed by GetCIEUpVp and exposed
        /// as Currentup/Currentvp. Both values are -1 when the click was outside 0..0.7 on either
        /// axis.
        /// </summary>
        protected suvp vCurrentupvp;
        /// <summary>
        /// Width reserved for Y-axis labels and height of one label line. Both are measured while
        /// the base bitmap is rebuilt, then used for the margins and for vertical label centring.
        /// </summary>
        private float txtWidth;
        private float txtHeight;
        /// <summary>
        /// The three vertices of the gamut triangle in u'v'. SetGamut fills them, and Plot_Gamut
        /// draws them as a closed white outline while vGamutEnabled is set.
        /// </summary>
        private suvp[] Gamut_Coordinates = new suvp[3];
        /// <summary>
        /// Planckian locus points and their temperatures. They are null until the first
        /// Plot_PlanckianLocus call, which fills all three arrays once and reuses them afterwards.
        /// </summary>
        private float[] PlanckianLocusUp = null;
        private float[] PlanckianLocusVp = null;
        private int[] PlanckianLocusCCT = null;
        /// <summary>
        /// Markers, Markers_Pos and Markers_Count run in parallel: entry i of both arrays describes
        /// the same marker, and both arrays are resized to exactly Markers_Count. Each Label is
        /// also a child control, and its Name must stay "Marker"+i, because painting and
        /// repositioning find the control by that name and ShowCoordinatesBox parses the index back
        /// out of it.
        /// </summary>
        private Label[] Markers;
        private int Markers_Count = 0;
        private sMarker[] Markers_Pos;
        /// <summary>
        /// Set true by SetGamut. The GamutEnabled property can hide and show the triangle again
        /// without losing the stored vertices.
        /// </summary>
        private bool vGamutEnabled = false;

        //zoom variables
        private bool Zoom_Running = false;
        /// <summary>
        /// Pixel corners of the zoom rectangle being dragged. Zoom_P2 stays Point.Empty until the
        /// first mouse move, and the Paint handler uses that to skip drawing.
        /// </summary>
        private Point Zoom_P1 = default(Point);
        private Point Zoom_P2 = default(Point);
        /// <summary>
        /// Visible u' span divided by the full 0.7 span: 1 means not zoomed, and 0.25 means a
        /// quarter of the range is shown. IsZoomed and RepaintGraph's choice of label width test it
        /// against 1.
        /// </summary>
        private float Zoom_ScaleFactor = 1.0f;
        /// <summary>
        /// Lower bound for the scale factor. A wheel or drag zoom-in is allowed only while the
        /// factor minus Zoom_ScaleStep stays above this value.
        /// </summary>
        private const float Zoom_MaxScaleFactor = 0.02f;
        /// <summary>
        /// How much one wheel notch changes the scale factor, e.g. from 1 to 0.93 on the first
        /// zoom-in.
        /// </summary>
        private const float Zoom_ScaleStep = 0.07f;
        
        /// <summary>
        /// Cached layer holding the background, watermark text, grid and the per-pixel coloured
        /// chart. It is rebuilt only when flagRedrawbmpDiagram is set, because filling it costs one
        /// colour conversion per pixel inside the chart.
        /// </summary>
        Bitmap bmpBaseDiagram;
        /// <summary>
        /// Composite of the base layer and all overlays, assigned to BackgroundImage. RepaintGraph
        /// builds a new one on each call and switches BackgroundImage to it before releasing the
        /// previous one.
        /// </summary>
        Bitmap bmpDiagram;

        //reference lines variables
        private bool ReferenceLines_Enabled = true;
        /// <summary>
        /// Last pointer position for the crosshair. Point.Empty means no crosshair;
        /// ClearReferenceLines sets it back to that.
        /// </summary>
        private Point ReferenceLine_Pos = Point.Empty;

        //zoom and measure variables
        private bool fControlKey = false;

        //measure tool
        private bool Measure_Running = false;
        /// <summary>
        /// Start and current end of the measurement line in client pixels. P2 is Point.Empty until
        /// the pointer moves or enters a marker.
        /// </summary>
        private Point Measure_P1 = default(Point);
        private Point Measure_P2 = default(Point);

        //legend position
        private eLegendPosition LegendPosition = eLegendPosition.RIGHT;

        /// <summary>
        /// User polygons in u'v' coordinates. sVectorItem is a struct, so changing an item means
        /// copying it out of the list, editing the copy and storing it back.
        /// </summary>
        private List<sVectorItem> Vectors = new List<sVectorItem>();

        /// <summary>
        /// Tells RepaintGraph to rebuild bmpBaseDiagram and recompute the plot rectangle; it is
        /// cleared only after a complete rebuild. Set it before calling RepaintGraph whenever the
        /// visible window, size, colours or font change.
        /// </summary>
        private bool flagRedrawbmpDiagram = true;
        #endregion

        //À**************************************************À
        //À**                CONSTANT VALUES               **À
        //À**************************************************À

        #region "Constant values"

        #region "Wavelengths"
        private static readonly float[] wlDiag={(float)380,(float)381,(float)382,(float)383,(float)384,(float)385,(float)386,(float)387,(float)388,
(float)389,(float)390,(float)391,(float)392,(float)393,(float)394,(float)395,(float)396,(float)397,(float)398,(float)399,(float)400,(float)401,
(float)402,(float)403,(float)404,(float)405,(float)406,(float)407,(float)408,(float)409,(float)410,(float)411,(float)412,(float)413,(float)414,
(float)415,(float)416,(float)417,(float)418,(float)419,(float)420,(float)421,(float)422,(float)423,(float)424,(float)425,(float)426,(float)427,
(float)428,(float)429,(float)430,(float)431,(float)432,(float)433,(float)434,(float)435,(float)436,(float)437,(float)438,(float)439,(float)440,
(float)441,(float)442,(float)443,(float)444,(float)445,(float)446,(float)447,(float)448,(float)449,(float)450,(float)451,(float)452,(float)453,
(float)454,(float)455,(float)456,(float)457,(float)458,(float)459,(float)460,(float)461,(float)462,(float)463,(float)464,(float)465,(float)466,
(float)467,(float)468,(float)469,(float)470,(float)471,(float)472,(float)473,(float)474,(float)475,(float)476,(float)477,(float)478,(float)479,
(float)480,(float)481,(float)482,(float)483,(float)484,(float)485,(float)486,(float)487,(float)488,(float)489,(float)490,(float)491,(float)492,
(float)493,(float)494,(float)495,(float)496,(float)497,(float)498,(float)499,(float)500,(float)501,(float)502,(float)503,(float)504,(float)505,
(float)506,(float)507,(float)508,(float)509,(float)510,(float)511,(float)512,(float)513,(float)514,(float)515,(float)516,(float)517,(float)518,
(float)519,(float)520,(float)521,(float)522,(float)523,(float)524,(float)525,(float)526,(float)527,(float)528,(float)529,(float)530,(float)531,
(float)532,(float)533,(float)534,(float)535,(float)536,(float)537,(float)538,(float)539,(float)540,(float)541,(float)542,(float)543,(float)544,
(float)545,(float)546,(float)547,(float)548,(float)549,(float)550,(float)551,(float)552,(float)553,(float)554,(float)555,(float)556,(float)557,
(float)558,(float)559,(float)560,(float)561,(float)562,(float)563,(float)564,(float)565,(float)566,(float)567,(float)568,(float)569,(float)570,
(float)571,(float)572,(float)573,(float)574,(float)575,(float)576,(float)577,(float)578,(float)579,(float)580,(float)581,(float)582,(float)583,
(float)584,(float)585,(float)586,(float)587,(float)588,(float)589,(float)590,(float)591,(float)592,(float)593,(float)594,(float)595,(float)596,
(float)597,(float)598,(float)599,(float)600,(float)601,(float)602,(float)603,(float)604,(float)605,(float)606,(float)607,(float)608,(float)609,
(float)610,(float)611,(float)612,(float)613,(float)614,(float)615,(float)616,(float)617,(float)618,(float)619,(float)620,(float)621,(float)622,
(float)623,(float)624,(float)625,(float)626,(float)627,(float)628,(float)629,(float)630,(float)631,(float)632,(float)633,(float)634,(float)635,
(float)636,(float)637,(float)638,(float)639,(float)640,(float)641,(float)642,(float)643,(float)644,(float)645,(float)646,(float)647,(float)648,
(float)649,(float)650,(float)651,(float)652,(float)653,(float)654,(float)655,(float)656,(float)657,(float)658,(float)659,(float)660,(float)661,
(float)662,(float)663,(float)664,(float)665,(float)666,(float)667,(float)668,(float)669,(float)670,(float)671,(float)672,(float)673,(float)674,
(float)675,(float)676,(float)677,(float)678,(float)679,(float)680,(float)681,(float)682,(float)683,(float)684,(float)685,(float)686,(float)687,
(float)688,(float)689,(float)690,(float)691,(float)692,(float)693,(float)694,(float)695,(float)696,(float)697,(float)698,(float)699};
        #endregion

        #region "up coordinates"
        /// <summary>
        /// u' of the spectral locus, one entry per wavelength at the same index as wlDiag. The last
        /// entry equals upMaxDiag.
        /// </summary>
        private static readonly float[] upDiag={(float)0.256864,(float)0.256825,(float)0.256789,(float)0.256752,(float)0.256713,(float)0.256672,(float)0.256631,(float)0.256589,
(float)0.256536,(float)0.256475,(float)0.256402,(float)0.256313,(float)0.256218,(float)0.256127,(float)0.25605,(float)0.255992,(float)0.255948,(float)0.255905,
(float)0.255865,(float)0.255817,(float)0.255764,(float)0.2557,(float)0.25562,(float)0.255518,(float)0.255397,(float)0.255263,(float)0.255112,(float)0.254949,
(float)0.254787,(float)0.254636,(float)0.254498,(float)0.254356,(float)0.2542,(float)0.254026,(float)0.25384,(float)0.253645,(float)0.253446,(float)0.253224,
(float)0.252952,(float)0.252617,(float)0.252217,(float)0.251762,(float)0.251274,(float)0.250756,(float)0.25021,(float)0.249629,(float)0.249013,(float)0.248357,
(float)0.247654,(float)0.246898,(float)0.246084,(float)0.245202,(float)0.244256,(float)0.243255,(float)0.242202,(float)0.241101,(float)0.23995,(float)0.238741,
(float)0.237472,(float)0.236143,(float)0.234751,(float)0.233293,(float)0.231765,(float)0.230151,(float)0.228446,(float)0.226645,(float)0.224738,(float)0.222729,
(float)0.220621,(float)0.218415,(float)0.216118,(float)0.213736,(float)0.211271,(float)0.208714,(float)0.206056,(float)0.203285,(float)0.200388,(float)0.197369,
(float)0.194236,(float)0.190998,(float)0.187661,(float)0.184229,(float)0.180684,(float)0.176989,(float)0.173106,(float)0.16898,(float)0.164557,(float)0.15983,
(float)0.154815,(float)0.149551,(float)0.144097,(float)0.1385,(float)0.132754,(float)0.126865,(float)0.120836,(float)0.11467,(float)0.108393,(float)0.102041,
(float)0.095641,(float)0.089221,(float)0.082809,(float)0.076427,(float)0.070112,(float)0.063914,(float)0.057898,(float)0.052136,(float)0.046696,(float)0.041593,
(float)0.036814,(float)0.032341,(float)0.028154,(float)0.024252,(float)0.020664,(float)0.017401,(float)0.01447,(float)0.01187,(float)0.009596,(float)0.007635,
(float)0.00597,(float)0.004585,(float)0.003459,(float)0.00258,(float)0.001943,(float)0.001544,(float)0.001374,(float)0.001423,(float)0.001674,(float)0.00212,
(float)0.002762,(float)0.0036,(float)0.004633,(float)0.005848,(float)0.007227,(float)0.008762,(float)0.010444,(float)0.012269,(float)0.014229,(float)0.016308,
(float)0.01849,(float)0.020761,(float)0.023116,(float)0.025552,(float)0.028064,(float)0.030646,(float)0.033293,(float)0.035995,(float)0.038753,(float)0.041555,
(float)0.044385,(float)0.047227,(float)0.050068,(float)0.052901,(float)0.055734,(float)0.058578,(float)0.061439,(float)0.064325,(float)0.067239,(float)0.070182,
(float)0.073158,(float)0.076172,(float)0.079229,(float)0.082334,(float)0.085487,(float)0.088691,(float)0.091948,(float)0.095257,(float)0.098622,(float)0.102047,
(float)0.105533,(float)0.109084,(float)0.112702,(float)0.116392,(float)0.120154,(float)0.123991,(float)0.127903,(float)0.131893,(float)0.135965,(float)0.140123,
(float)0.144366,(float)0.148694,(float)0.153111,(float)0.157622,(float)0.162223,(float)0.166919,(float)0.171711,(float)0.176602,(float)0.181593,(float)0.186684,
(float)0.191878,(float)0.197173,(float)0.202573,(float)0.208078,(float)0.213689,(float)0.219406,(float)0.225228,(float)0.231156,(float)0.237189,(float)0.243326,
(float)0.249565,(float)0.255902,(float)0.262338,(float)0.268873,(float)0.275503,(float)0.282227,(float)0.289039,(float)0.295934,(float)0.302904,(float)0.309948,
(float)0.31706,(float)0.324238,(float)0.331476,(float)0.338775,(float)0.346117,(float)0.353471,(float)0.360805,(float)0.368085,(float)0.375282,(float)0.382401,
(float)0.389464,(float)0.396493,(float)0.403511,(float)0.410527,(float)0.417519,(float)0.424449,(float)0.431282,(float)0.437975,(float)0.444503,(float)0.450873,
(float)0.457095,(float)0.463177,(float)0.469128,(float)0.474945,(float)0.480616,(float)0.486136,(float)0.491498,(float)0.496698,(float)0.50173,(float)0.506597,
(float)0.511296,(float)0.515833,(float)0.520212,(float)0.524436,(float)0.528515,(float)0.532453,(float)0.536256,(float)0.539924,(float)0.54346,(float)0.546869,
(float)0.550166,(float)0.553366,(float)0.556486,(float)0.559533,(float)0.562501,(float)0.565384,(float)0.568175,(float)0.570873,(float)0.573481,(float)0.576,
(float)0.578429,(float)0.580769,(float)0.583021,(float)0.585191,(float)0.587277,(float)0.589273,(float)0.591175,(float)0.592976,(float)0.594663,(float)0.596245,
(float)0.597731,(float)0.599135,(float)0.600476,(float)0.601768,(float)0.603005,(float)0.604185,(float)0.605304,(float)0.606364,(float)0.607363,(float)0.608313,
(float)0.609204,(float)0.610034,(float)0.610797,(float)0.611494,(float)0.612125,(float)0.612702,(float)0.613238,(float)0.613748,(float)0.614253,(float)0.614748,
(float)0.615233,(float)0.6157,(float)0.616143,(float)0.61656,(float)0.616959,(float)0.61734,(float)0.617708,(float)0.618076,(float)0.61845,(float)0.618827,
(float)0.619206,(float)0.619578,(float)0.619942,(float)0.620302,(float)0.620656,(float)0.621005,(float)0.621335,(float)0.621634,(float)0.621892,(float)0.622102,
(float)0.622277,(float)0.622425,(float)0.622557,(float)0.622686,(float)0.622805,(float)0.622916,(float)0.623015,(float)0.623102,(float)0.62318,(float)0.623255,
(float)0.62332,(float)0.623366};
        #endregion

        #region "vp coordinates"
        /// <summary>
        /// v' of the spectral locus, at the same indices as upDiag. Its smallest value is vpMinDiag
        /// (0.015848) and its largest is vpMaxDiag (0.586759).
        /// </summary>
        private static readonly float[] vpDiag={(float)0.016477,(float)0.016477,(float)0.016506,(float)0.016535,(float)0.016548,(float)0.016531,(float)0.016476,(float)0.016407,
(float)0.016351,(float)0.016318,(float)0.016315,(float)0.016346,(float)0.016385,(float)0.016407,(float)0.016393,(float)0.016338,(float)0.016246,(float)0.016148,
(float)0.016054,(float)0.015978,(float)0.015926,(float)0.015889,(float)0.015866,(float)0.015852,(float)0.015848,(float)0.015851,(float)0.015869,(float)0.0159,
(float)0.015925,(float)0.015934,(float)0.015923,(float)0.015909,(float)0.015911,(float)0.015933,(float)0.015971,(float)0.016028,(float)0.016098,(float)0.016207,
(float)0.016368,(float)0.016596,(float)0.016891,(float)0.017242,(float)0.017636,(float)0.018072,(float)0.018555,(float)0.019093,(float)0.019683,(float)0.02033,
(float)0.021032,(float)0.021797,(float)0.022623,(float)0.023518,(float)0.024484,(float)0.025518,(float)0.026624,(float)0.027811,(float)0.029076,(float)0.030429,
(float)0.031852,(float)0.033339,(float)0.034882,(float)0.036478,(float)0.03814,(float)0.039885,(float)0.04172,(float)0.043659,(float)0.045709,(float)0.047868,
(float)0.050133,(float)0.052501,(float)0.054962,(float)0.057512,(float)0.06016,(float)0.062924,(float)0.065825,(float)0.068888,(float)0.072138,(float)0.075583,
(float)0.079225,(float)0.083067,(float)0.087119,(float)0.091382,(float)0.0959,(float)0.100761,(float)0.106054,(float)0.111896,(float)0.118396,(float)0.125582,
(float)0.133439,(float)0.141932,(float)0.150992,(float)0.160568,(float)0.170686,(float)0.181365,(float)0.192613,(float)0.204447,(float)0.21686,(float)0.229789,
(float)0.243151,(float)0.256863,(float)0.27083,(float)0.284984,(float)0.299297,(float)0.313733,(float)0.328232,(float)0.342709,(float)0.357049,(float)0.371166,
(float)0.385006,(float)0.398519,(float)0.411663,(float)0.424386,(float)0.436614,(float)0.448292,(float)0.459376,(float)0.46984,(float)0.479665,(float)0.488869,
(float)0.497487,(float)0.505546,(float)0.513069,(float)0.520062,(float)0.526528,(float)0.532501,(float)0.538028,(float)0.543163,(float)0.547952,(float)0.552407,
(float)0.556536,(float)0.560344,(float)0.563838,(float)0.567035,(float)0.569948,(float)0.572573,(float)0.574911,(float)0.576967,(float)0.578755,(float)0.580302,
(float)0.581624,(float)0.582741,(float)0.583667,(float)0.584416,(float)0.585011,(float)0.585481,(float)0.585849,(float)0.58614,(float)0.586364,(float)0.586529,
(float)0.586643,(float)0.586714,(float)0.58675,(float)0.586759,(float)0.586742,(float)0.586698,(float)0.586626,(float)0.586525,(float)0.586396,(float)0.586241,
(float)0.58606,(float)0.585854,(float)0.585623,(float)0.585368,(float)0.585089,(float)0.584786,(float)0.584461,(float)0.584115,(float)0.583747,(float)0.583358,
(float)0.582948,(float)0.582519,(float)0.582071,(float)0.581603,(float)0.581117,(float)0.580613,(float)0.58009,(float)0.57955,(float)0.578991,(float)0.578414,
(float)0.57782,(float)0.577209,(float)0.576581,(float)0.575936,(float)0.575275,(float)0.574596,(float)0.5739,(float)0.573188,(float)0.572457,(float)0.57171,
(float)0.570945,(float)0.570163,(float)0.569363,(float)0.568546,(float)0.567711,(float)0.566859,(float)0.565990,(float)0.565104,(float)0.564202,(float)0.563283,
(float)0.562349,(float)0.561400,(float)0.560437,(float)0.559460,(float)0.558469,(float)0.557465,(float)0.556448,(float)0.555420,(float)0.554380,(float)0.553331,
(float)0.552271,(float)0.551200,(float)0.550119,(float)0.549026,(float)0.547925,(float)0.546822,(float)0.545722,(float)0.544631,(float)0.543553,(float)0.542489,
(float)0.541434,(float)0.540384,(float)0.539337,(float)0.538288,(float)0.537244,(float)0.536209,(float)0.535188,(float)0.534191,(float)0.533219,(float)0.532272,
(float)0.531348,(float)0.530444,(float)0.529559,(float)0.528692,(float)0.527845,(float)0.527020,(float)0.526217,(float)0.525438,(float)0.524685,(float)0.523955,
(float)0.523251,(float)0.522571,(float)0.521916,(float)0.521286,(float)0.520678,(float)0.520091,(float)0.519525,(float)0.518979,(float)0.518452,(float)0.517944,
(float)0.517452,(float)0.516974,(float)0.516508,(float)0.516052,(float)0.515608,(float)0.515177,(float)0.514759,(float)0.514355,(float)0.513964,(float)0.513587,
(float)0.513223,(float)0.512872,(float)0.512535,(float)0.51221,(float)0.511898,(float)0.5116,(float)0.511315,(float)0.511046,(float)0.510795,(float)0.510559,
(float)0.510337,(float)0.510129,(float)0.509929,(float)0.509735,(float)0.509549,(float)0.509372,(float)0.509204,(float)0.509045,(float)0.508896,(float)0.508753,
(float)0.508619,(float)0.508495,(float)0.50838,(float)0.508276,(float)0.508181,(float)0.508095,(float)0.508014,(float)0.507938,(float)0.507862,(float)0.507788,
(float)0.507715,(float)0.507645,(float)0.507579,(float)0.507516,(float)0.507456,(float)0.507399,(float)0.507344,(float)0.507289,(float)0.507233,(float)0.507176,
(float)0.507119,(float)0.507063,(float)0.507009,(float)0.506955,(float)0.506902,(float)0.506849,(float)0.5068,(float)0.506755,(float)0.506716,(float)0.506685,
(float)0.506658,(float)0.506636,(float)0.506616,(float)0.506597,(float)0.506579,(float)0.506563,(float)0.506548,(float)0.506535,(float)0.506523,(float)0.506512,
(float)0.506502,(float)0.506495};
        #endregion

        #region "radians"
        /// <summary>
        /// Angle in radians of each locus point as seen from the centre (0.21052632, 0.47368422),
        /// computed the way IsCoorOnDiagram does it. For the first point, atan(-0.457207 /
        /// 0.046338) ≈ -1.4698, and adding π gives 1.6718. Lookups search for the bracket aDiag[i]
        /// &gt; angle &gt; aDiag[i+1], so they rely on the values falling from about 1.67 to about
        /// -3.06.
        /// </summary>
        private static readonly float[] aDiag={(float)1.671802,(float)1.671715,(float)1.671646,(float)1.671572,(float)1.671489,(float)1.671397,(float)1.671297,(float)1.67119,
(float)1.671064,(float)1.670923,(float)1.670766,(float)1.670579,(float)1.670382,(float)1.670189,(float)1.670019,(float)1.669883,(float)1.669767,(float)1.669654,
(float)1.669546,(float)1.669428,(float)1.669301,(float)1.669154,(float)1.668976,(float)1.668752,(float)1.668491,(float)1.668201,(float)1.667877,(float)1.667532,
(float)1.667186,(float)1.666861,(float)1.66656,(float)1.66625,(float)1.665913,(float)1.665541,(float)1.665146,(float)1.664736,(float)1.664319,(float)1.663859,
(float)1.663303,(float)1.662623,(float)1.661811,(float)1.660894,(float)1.659908,(float)1.658866,(float)1.657768,(float)1.656602,(float)1.655366,(float)1.654049,
(float)1.652637,(float)1.651111,(float)1.649465,(float)1.647674,(float)1.645745,(float)1.643694,(float)1.641532,(float)1.639261,(float)1.636879,(float)1.634364,
(float)1.631707,(float)1.628906,(float)1.625946,(float)1.622823,(float)1.61952,(float)1.616005,(float)1.612258,(float)1.608261,(float)1.603992,(float)1.599447,
(float)1.594625,(float)1.589524,(float)1.584149,(float)1.578508,(float)1.572598,(float)1.566384,(float)1.559836,(float)1.552908,(float)1.545554,(float)1.537758,
(float)1.529522,(float)1.520845,(float)1.511715,(float)1.502117,(float)1.491966,(float)1.481107,(float)1.469357,(float)1.456462,(float)1.442127,(float)1.426177,
(float)1.408498,(float)1.389028,(float)1.367773,(float)1.3447,(float)1.319546,(float)1.292048,(float)1.261907,(float)1.228761,(float)1.192295,(float)1.152273,
(float)1.108473,(float)1.06071,(float)1.008895,(float)0.952962,(float)0.8929,(float)0.828883,(float)0.76133,(float)0.690941,(float)0.618686,(float)0.545445,
(float)0.472005,(float)0.39919,(float)0.327812,(float)0.258725,(float)0.19282,(float)0.13073,(float)0.07285,(float)0.019349,(float)-0.029755,(float)-0.074704,
(float)-0.115842,(float)-0.153495,(float)-0.18796,(float)-0.219436,(float)-0.248124,(float)-0.274346,(float)-0.29845,(float)-0.320794,(float)-0.341655,(float)-0.361169,
(float)-0.379452,(float)-0.396606,(float)-0.412718,(float)-0.427905,(float)-0.44223,(float)-0.455713,(float)-0.46838,(float)-0.480269,(float)-0.49146,(float)-0.502042,
(float)-0.512071,(float)-0.521604,(float)-0.5307,(float)-0.539414,(float)-0.54784,(float)-0.556083,(float)-0.564235,(float)-0.572379,(float)-0.580568,(float)-0.588812,
(float)-0.597104,(float)-0.605448,(float)-0.613837,(float)-0.622284,(float)-0.63083,(float)-0.639499,(float)-0.648319,(float)-0.65732,(float)-0.666525,(float)-0.675959,
(float)-0.685657,(float)-0.695651,(float)-0.70598,(float)-0.716684,(float)-0.727797,(float)-0.739353,(float)-0.751396,(float)-0.763962,(float)-0.777102,(float)-0.79087,
(float)-0.805327,(float)-0.820539,(float)-0.836575,(float)-0.853517,(float)-0.871437,(float)-0.890419,(float)-0.910553,(float)-0.931937,(float)-0.954698,(float)-0.978947,
(float)-1.004803,(float)-1.032386,(float)-1.061844,(float)-1.09333,(float)-1.126967,(float)-1.162903,(float)-1.201274,(float)-1.242215,(float)-1.285839,(float)-1.332208,
(float)-1.381358,(float)-1.433263,(float)-1.487859,(float)-1.544996,(float)-1.604423,(float)-1.665808,(float)-1.728743,(float)-1.792739,(float)-1.857255,(float)-1.921718,
(float)-1.98555,(float)-2.048196,(float)-2.109185,(float)-2.168128,(float)-2.224698,(float)-2.278659,(float)-2.32984,(float)-2.378161,(float)-2.423588,(float)-2.466181,
(float)-2.50603,(float)-2.543262,(float)-2.57801,(float)-2.610438,(float)-2.64064,(float)-2.668665,(float)-2.694594,(float)-2.718502,(float)-2.740503,(float)-2.76081,
(float)-2.779649,(float)-2.797217,(float)-2.813678,(float)-2.829153,(float)-2.84367,(float)-2.857237,(float)-2.869875,(float)-2.881592,(float)-2.892432,(float)-2.902492,
(float)-2.911857,(float)-2.920603,(float)-2.928798,(float)-2.936484,(float)-2.943688,(float)-2.950437,(float)-2.956759,(float)-2.962677,(float)-2.968215,(float)-2.973402,
(float)-2.978262,(float)-2.982817,(float)-2.987089,(float)-2.991099,(float)-2.994871,(float)-2.998425,(float)-3.001778,(float)-3.004942,(float)-3.007929,(float)-3.010754,
(float)-3.013435,(float)-3.01599,(float)-3.018437,(float)-3.020787,(float)-3.023041,(float)-3.025194,(float)-3.027248,(float)-3.029203,(float)-3.031067,(float)-3.032843,
(float)-3.034533,(float)-3.036141,(float)-3.037669,(float)-3.039124,(float)-3.040508,(float)-3.041817,(float)-3.043053,(float)-3.04421,(float)-3.045284,(float)-3.046283,
(float)-3.047213,(float)-3.048085,(float)-3.048912,(float)-3.049708,(float)-3.050465,(float)-3.051183,(float)-3.051859,(float)-3.052496,(float)-3.053094,(float)-3.05366,
(float)-3.054188,(float)-3.054678,(float)-3.055127,(float)-3.055535,(float)-3.055904,(float)-3.05624,(float)-3.056551,(float)-3.056846,(float)-3.057138,(float)-3.057423,
(float)-3.057702,(float)-3.05797,(float)-3.058224,(float)-3.058462,(float)-3.05869,(float)-3.058906,(float)-3.059115,(float)-3.059324,(float)-3.059536,(float)-3.059748,
(float)-3.059963,(float)-3.060172,(float)-3.060377,(float)-3.060578,(float)-3.060776,(float)-3.060972,(float)-3.061156,(float)-3.061322,(float)-3.061466,(float)-3.061583,
(float)-3.06168,(float)-3.061762,(float)-3.061836,(float)-3.061907,(float)-3.061973,(float)-3.062034,(float)-3.062089,(float)-3.062137,(float)-3.06218,(float)-3.062222,
(float)-3.062258,(float)-3.062283};
        #endregion

        #region "r coordinates"
        /// <summary>
        /// Distance of each locus point from the same centre; the first point gives sqrt(0.046338²
        /// + 0.457207²) ≈ 0.45955. A point at a given angle counts as inside the chart when its own
        /// distance is not above the radius interpolated from this table.
        /// </summary>
        private static readonly float[] rDiag={(float)0.459549,(float)0.459545,(float)0.459513,(float)0.45948,(float)0.459464,(float)0.459476,(float)0.459527,(float)0.459591,
(float)0.459641,(float)0.459668,(float)0.459665,(float)0.459624,(float)0.459576,(float)0.459545,(float)0.459551,(float)0.459601,(float)0.459688,(float)0.459781,
(float)0.459871,(float)0.459941,(float)0.459988,(float)0.460018,(float)0.460033,(float)0.460037,(float)0.46003,(float)0.460014,(float)0.459981,(float)0.459934,
(float)0.459894,(float)0.45987,(float)0.459868,(float)0.459868,(float)0.459851,(float)0.459813,(float)0.459758,(float)0.459683,(float)0.459595,(float)0.459465,
(float)0.45928,(float)0.459022,(float)0.458691,(float)0.458302,(float)0.457865,(float)0.457385,(float)0.456856,(float)0.45627,(float)0.45563,(float)0.45493,
(float)0.454172,(float)0.453349,(float)0.452461,(float)0.451499,(float)0.450465,(float)0.449359,(float)0.448181,(float)0.446921,(float)0.445581,(float)0.444153,
(float)0.442653,(float)0.44109,(float)0.43947,(float)0.437799,(float)0.436062,(float)0.434243,(float)0.432335,(float)0.430327,(float)0.428212,(float)0.425991,
(float)0.423671,(float)0.421257,(float)0.418759,(float)0.416184,(float)0.413525,(float)0.410765,(float)0.407883,(float)0.404861,(float)0.401674,(float)0.398319,
(float)0.394796,(float)0.391105,(float)0.387241,(float)0.383206,(float)0.378961,(float)0.374428,(float)0.36953,(float)0.364166,(float)0.35825,(float)0.351775,
(float)0.344776,(float)0.33731,(float)0.329459,(float)0.321293,(float)0.31282,(float)0.304055,(float)0.295034,(float)0.285792,(float)0.276387,(float)0.266935,
(float)0.257573,(float)0.248449,(float)0.239711,(float)0.231496,(float)0.223891,(float)0.216978,(float)0.210836,(float)0.205529,(float)0.201107,(float)0.197607,
(float)0.195038,(float)0.193391,(float)0.19263,(float)0.192688,(float)0.193447,(float)0.194787,(float)0.196577,(float)0.198693,(float)0.201019,(float)0.203459,
(float)0.205936,(float)0.208392,(float)0.210779,(float)0.213055,(float)0.215173,(float)0.217102,(float)0.218826,(float)0.220344,(float)0.221664,(float)0.222779,
(float)0.223675,(float)0.22434,(float)0.224766,(float)0.224961,(float)0.224938,(float)0.224695,(float)0.224231,(float)0.223547,(float)0.222649,(float)0.221558,
(float)0.220293,(float)0.21887,(float)0.217299,(float)0.215586,(float)0.213743,(float)0.211791,(float)0.209745,(float)0.207623,(float)0.205434,(float)0.203188,
(float)0.200904,(float)0.198601,(float)0.196293,(float)0.193989,(float)0.191684,(float)0.189369,(float)0.187037,(float)0.184683,(float)0.182305,(float)0.179904,
(float)0.177478,(float)0.175024,(float)0.172538,(float)0.170019,(float)0.167468,(float)0.164886,(float)0.162273,(float)0.15963,(float)0.156959,(float)0.15426,
(float)0.151533,(float)0.14878,(float)0.146005,(float)0.143205,(float)0.140388,(float)0.137558,(float)0.134718,(float)0.131874,(float)0.12903,(float)0.126194,
(float)0.123376,(float)0.120585,(float)0.117832,(float)0.115128,(float)0.112489,(float)0.109931,(float)0.107471,(float)0.105128,(float)0.102924,(float)0.100883,
(float)0.099032,(float)0.097398,(float)0.096009,(float)0.094893,(float)0.09408,(float)0.093597,(float)0.09347,(float)0.093719,(float)0.094363,(float)0.095414,
(float)0.096878,(float)0.098757,(float)0.101047,(float)0.103739,(float)0.106819,(float)0.110273,(float)0.114079,(float)0.118216,(float)0.12266,(float)0.12739,
(float)0.132383,(float)0.137619,(float)0.143077,(float)0.148742,(float)0.154585,(float)0.160569,(float)0.166653,(float)0.172795,(float)0.178958,(float)0.185135,
(float)0.191334,(float)0.197567,(float)0.203846,(float)0.210176,(float)0.216531,(float)0.222872,(float)0.229163,(float)0.235359,(float)0.241432,(float)0.247385,
(float)0.253222,(float)0.258948,(float)0.26457,(float)0.270079,(float)0.275467,(float)0.280723,(float)0.28584,(float)0.290813,(float)0.295636,(float)0.300308,
(float)0.304827,(float)0.309196,(float)0.313419,(float)0.317499,(float)0.321442,(float)0.325255,(float)0.328939,(float)0.332498,(float)0.33593,(float)0.339242,
(float)0.342448,(float)0.345562,(float)0.3486,(float)0.351569,(float)0.354463,(float)0.357275,(float)0.36,(float)0.362635,(float)0.365183,(float)0.367645,
(float)0.370022,(float)0.372311,(float)0.374515,(float)0.37664,(float)0.378683,(float)0.38064,(float)0.382505,(float)0.38427,(float)0.385925,(float)0.387477,
(float)0.388935,(float)0.390314,(float)0.39163,(float)0.392899,(float)0.394114,(float)0.395273,(float)0.396373,(float)0.397414,(float)0.398396,(float)0.399329,
(float)0.400205,(float)0.401021,(float)0.401772,(float)0.402457,(float)0.403078,(float)0.403645,(float)0.404172,(float)0.404674,(float)0.40517,(float)0.405657,
(float)0.406135,(float)0.406594,(float)0.40703,(float)0.407441,(float)0.407834,(float)0.408209,(float)0.408571,(float)0.408933,(float)0.409301,(float)0.409672,
(float)0.410045,(float)0.410411,(float)0.41077,(float)0.411124,(float)0.411472,(float)0.411816,(float)0.412141,(float)0.412435,(float)0.41269,(float)0.412896,
(float)0.413069,(float)0.413215,(float)0.413345,(float)0.413472,(float)0.413589,(float)0.413698,(float)0.413796,(float)0.413881,(float)0.413958,(float)0.414033,
(float)0.414096,(float)0.414142};
        #endregion

        #region "up diagram differences"
        /// <summary>
        /// Step to the next u' entry, upDiag[i+1] - upDiag[i]; e.g. 0.256825 - 0.256864 = -0.000039
        /// for the first one. GetXStart uses it for linear interpolation along v'.
        /// </summary>
        private static readonly float[] upDiagDiff={(float)-0.000039,(float)-0.000036,(float)-0.000037,(float)-0.000039,(float)-0.000041,(float)-0.000041,(float)-0.000042,
(float)-0.000053,(float)-0.000061,(float)-0.000073,(float)-0.000089,(float)-0.000095,(float)-0.000091,(float)-0.000077,(float)-0.000058,(float)-0.000044,
(float)-0.000043,(float)-0.00004,(float)-0.000048,(float)-0.000053,(float)-0.000064,(float)-0.00008,(float)-0.000102,(float)-0.000121,(float)-0.000134,
(float)-0.000151,(float)-0.000163,(float)-0.000162,(float)-0.000151,(float)-0.000138,(float)-0.000142,(float)-0.000156,(float)-0.000174,(float)-0.000186,
(float)-0.000195,(float)-0.000199,(float)-0.000222,(float)-0.000272,(float)-0.000335,(float)-0.0004,(float)-0.000455,(float)-0.000488,(float)-0.000518,
(float)-0.000546,(float)-0.000581,(float)-0.000616,(float)-0.000656,(float)-0.000703,(float)-0.000756,(float)-0.000814,(float)-0.000882,(float)-0.000946,
(float)-0.001001,(float)-0.001053,(float)-0.001101,(float)-0.001151,(float)-0.001209,(float)-0.001269,(float)-0.001329,(float)-0.001392,(float)-0.001458,
(float)-0.001528,(float)-0.001614,(float)-0.001705,(float)-0.001801,(float)-0.001907,(float)-0.002009,(float)-0.002108,(float)-0.002206,(float)-0.002297,
(float)-0.002382,(float)-0.002465,(float)-0.002557,(float)-0.002658,(float)-0.002771,(float)-0.002897,(float)-0.003019,(float)-0.003133,(float)-0.003238,
(float)-0.003337,(float)-0.003432,(float)-0.003545,(float)-0.003695,(float)-0.003883,(float)-0.004126,(float)-0.004423,(float)-0.004727,(float)-0.005015,
(float)-0.005264,(float)-0.005454,(float)-0.005597,(float)-0.005746,(float)-0.005889,(float)-0.006029,(float)-0.006166,(float)-0.006277,(float)-0.006352,
(float)-0.0064,(float)-0.00642,(float)-0.006412,(float)-0.006382,(float)-0.006315,(float)-0.006198,(float)-0.006016,(float)-0.005762,(float)-0.00544,
(float)-0.005103,(float)-0.004779,(float)-0.004473,(float)-0.004187,(float)-0.003902,(float)-0.003588,(float)-0.003263,(float)-0.002931,(float)-0.0026,
(float)-0.002274,(float)-0.001961,(float)-0.001665,(float)-0.001385,(float)-0.001126,(float)-0.000879,(float)-0.000637,(float)-0.000399,(float)-0.00017,
(float)0.000049,(float)0.000251,(float)0.000446,(float)0.000642,(float)0.000838,(float)0.001033,(float)0.001215,(float)0.001379,(float)0.001535,(float)0.001682,
(float)0.001825,(float)0.00196,(float)0.002079,(float)0.002182,(float)0.002271,(float)0.002355,(float)0.002436,(float)0.002512,(float)0.002582,(float)0.002647,
(float)0.002702,(float)0.002758,(float)0.002802,(float)0.00283,(float)0.002842,(float)0.002841,(float)0.002833,(float)0.002833,(float)0.002844,(float)0.002861,
(float)0.002886,(float)0.002914,(float)0.002943,(float)0.002976,(float)0.003014,(float)0.003057,(float)0.003105,(float)0.003153,(float)0.003204,(float)0.003257,
(float)0.003309,(float)0.003365,(float)0.003425,(float)0.003486,(float)0.003551,(float)0.003618,(float)0.00369,(float)0.003762,(float)0.003837,(float)0.003912,
(float)0.00399,(float)0.004072,(float)0.004158,(float)0.004243,(float)0.004328,(float)0.004417,(float)0.004511,(float)0.004601,(float)0.004696,(float)0.004792,
(float)0.004891,(float)0.004991,(float)0.005091,(float)0.005194,(float)0.005295,(float)0.0054,(float)0.005505,(float)0.005611,(float)0.005717,(float)0.005822,
(float)0.005928,(float)0.006033,(float)0.006137,(float)0.006239,(float)0.006337,(float)0.006436,(float)0.006535,(float)0.00663,(float)0.006724,(float)0.006812,
(float)0.006895,(float)0.00697,(float)0.007044,(float)0.007112,(float)0.007178,(float)0.007238,(float)0.007299,(float)0.007342,(float)0.007354,(float)0.007334,
(float)0.00728,(float)0.007197,(float)0.007119,(float)0.007063,(float)0.007029,(float)0.007018,(float)0.007016,(float)0.006992,(float)0.00693,(float)0.006833,
(float)0.006693,(float)0.006528,(float)0.00637,(float)0.006222,(float)0.006082,(float)0.005951,(float)0.005817,(float)0.005671,(float)0.00552,(float)0.005362,
(float)0.0052,(float)0.005032,(float)0.004867,(float)0.004699,(float)0.004537,(float)0.004379,(float)0.004224,(float)0.004079,(float)0.003938,(float)0.003803,
(float)0.003668,(float)0.003536,(float)0.003409,(float)0.003297,(float)0.0032,(float)0.00312,(float)0.003047,(float)0.002968,(float)0.002883,(float)0.002791,
(float)0.002698,(float)0.002608,(float)0.002519,(float)0.002429,(float)0.00234,(float)0.002252,(float)0.00217,(float)0.002086,(float)0.001996,(float)0.001902,
(float)0.001801,(float)0.001687,(float)0.001582,(float)0.001486,(float)0.001404,(float)0.001341,(float)0.001292,(float)0.001237,(float)0.00118,(float)0.001119,
(float)0.00106,(float)0.000999,(float)0.00095,(float)0.000891,(float)0.00083,(float)0.000763,(float)0.000697,(float)0.000631,(float)0.000577,(float)0.000536,
(float)0.00051,(float)0.000505,(float)0.000495,(float)0.000485,(float)0.000467,(float)0.000443,(float)0.000417,(float)0.000399,(float)0.000381,(float)0.000368,
(float)0.000368,(float)0.000374,(float)0.000377,(float)0.000379,(float)0.000372,(float)0.000364,(float)0.00036,(float)0.000354,(float)0.000349,(float)0.00033,
(float)0.000299,(float)0.000258,(float)0.00021,(float)0.000175,(float)0.000148,(float)0.000132,(float)0.000129,(float)0.000119,(float)0.000111,(float)0.000099,
(float)0.000087,(float)0.000078,(float)0.000075,(float)0.000065,(float)0.000046};
        #endregion

        #region "vp diagram differences"
        /// <summary>
        /// Step to the next v' entry; the first one is 0.016477 - 0.016477 = 0, a flat step in v'.
        /// GetXStart divides by it.
        /// </summary>
        private static readonly float[] vpDiagDiff={(float)0,(float)0.000029,(float)0.000029,(float)0.000013,(float)-0.000017,(float)-0.000055,(float)-0.000069,(float)-0.000056,
(float)-0.000033,(float)-0.000003,(float)0.000031,(float)0.000039,(float)0.000022,(float)-0.000014,(float)-0.000055,(float)-0.000092,(float)-0.000098,(float)-0.000094,
(float)-0.000076,(float)-0.000052,(float)-0.000037,(float)-0.000023,(float)-0.000014,(float)-0.000004,(float)0.000003,(float)0.000018,(float)0.000031,(float)0.000025,
(float)0.000009,(float)-0.000011,(float)-0.000014,(float)0.000002,(float)0.000022,(float)0.000038,(float)0.000057,(float)0.00007,(float)0.000109,(float)0.000161,
(float)0.000228,(float)0.000295,(float)0.000351,(float)0.000394,(float)0.000436,(float)0.000483,(float)0.000538,(float)0.00059,(float)0.000647,(float)0.000702,
(float)0.000765,(float)0.000826,(float)0.000895,(float)0.000966,(float)0.001034,(float)0.001106,(float)0.001187,(float)0.001265,(float)0.001353,(float)0.001423,
(float)0.001487,(float)0.001543,(float)0.001596,(float)0.001662,(float)0.001745,(float)0.001835,(float)0.001939,(float)0.00205,(float)0.002159,(float)0.002265,
(float)0.002368,(float)0.002461,(float)0.00255,(float)0.002648,(float)0.002764,(float)0.002901,(float)0.003063,(float)0.00325,(float)0.003445,(float)0.003642,
(float)0.003842,(float)0.004052,(float)0.004263,(float)0.004518,(float)0.004861,(float)0.005293,(float)0.005842,(float)0.0065,(float)0.007186,(float)0.007857,
(float)0.008493,(float)0.00906,(float)0.009576,(float)0.010118,(float)0.010679,(float)0.011248,(float)0.011834,(float)0.012413,(float)0.012929,(float)0.013362,
(float)0.013712,(float)0.013967,(float)0.014154,(float)0.014313,(float)0.014436,(float)0.014499,(float)0.014477,(float)0.01434,(float)0.014117,(float)0.01384,
(float)0.013513,(float)0.013144,(float)0.012723,(float)0.012228,(float)0.011678,(float)0.011084,(float)0.010464,(float)0.009825,(float)0.009204,(float)0.008618,
(float)0.008059,(float)0.007523,(float)0.006993,(float)0.006466,(float)0.005973,(float)0.005527,(float)0.005135,(float)0.004789,(float)0.004455,(float)0.004129,
(float)0.003808,(float)0.003494,(float)0.003197,(float)0.002913,(float)0.002625,(float)0.002338,(float)0.002056,(float)0.001788,(float)0.001547,(float)0.001322,
(float)0.001117,(float)0.000926,(float)0.000749,(float)0.000595,(float)0.00047,(float)0.000368,(float)0.000291,(float)0.000224,(float)0.000165,(float)0.000114,
(float)0.000071,(float)0.000036,(float)0.000009,(float)-0.000017,(float)-0.000044,(float)-0.000072,(float)-0.000101,(float)-0.000129,(float)-0.000155,(float)-0.000181,
(float)-0.000206,(float)-0.000231,(float)-0.000255,(float)-0.000279,(float)-0.000303,(float)-0.000325,(float)-0.000346,(float)-0.000368,(float)-0.000389,(float)-0.00041,
(float)-0.000429,(float)-0.000448,(float)-0.000468,(float)-0.000486,(float)-0.000504,(float)-0.000523,(float)-0.00054,(float)-0.000559,(float)-0.000577,(float)-0.000594,
(float)-0.000611,(float)-0.000628,(float)-0.000645,(float)-0.000661,(float)-0.000679,(float)-0.000696,(float)-0.000712,(float)-0.000731,(float)-0.000747,(float)-0.000765,
(float)-0.000782,(float)-0.0008,(float)-0.000817,(float)-0.000835,(float)-0.000852,(float)-0.000869,(float)-0.000886,(float)-0.000902,(float)-0.000919,(float)-0.000934,
(float)-0.000949,(float)-0.000963,(float)-0.000977,(float)-0.000991,(float)-0.001004,(float)-0.001017,(float)-0.001028,(float)-0.00104,(float)-0.001049,(float)-0.00106,
(float)-0.001071,(float)-0.001081,(float)-0.001093,(float)-0.001101,(float)-0.001103,(float)-0.0011,(float)-0.001091,(float)-0.001078,(float)-0.001064,(float)-0.001055,
(float)-0.00105,(float)-0.001047,(float)-0.001049,(float)-0.001044,(float)-0.001035,(float)-0.001021,(float)-0.000997,(float)-0.000972,(float)-0.000947,(float)-0.000924,
(float)-0.000904,(float)-0.000885,(float)-0.000867,(float)-0.000847,(float)-0.000825,(float)-0.000803,(float)-0.000779,(float)-0.000753,(float)-0.00073,(float)-0.000704,
(float)-0.00068,(float)-0.000655,(float)-0.00063,(float)-0.000608,(float)-0.000587,(float)-0.000566,(float)-0.000546,(float)-0.000527,(float)-0.000508,(float)-0.000492,
(float)-0.000478,(float)-0.000466,(float)-0.000456,(float)-0.000444,(float)-0.000431,(float)-0.000418,(float)-0.000404,(float)-0.000391,(float)-0.000377,(float)-0.000364,
(float)-0.000351,(float)-0.000337,(float)-0.000325,(float)-0.000312,(float)-0.000298,(float)-0.000285,(float)-0.000269,(float)-0.000251,(float)-0.000236,(float)-0.000222,
(float)-0.000208,(float)-0.0002,(float)-0.000194,(float)-0.000186,(float)-0.000177,(float)-0.000168,(float)-0.000159,(float)-0.000149,(float)-0.000143,(float)-0.000134,
(float)-0.000124,(float)-0.000115,(float)-0.000104,(float)-0.000095,(float)-0.000086,(float)-0.000081,(float)-0.000076,(float)-0.000076,(float)-0.000074,(float)-0.000073,
(float)-0.00007,(float)-0.000066,(float)-0.000063,(float)-0.00006,(float)-0.000057,(float)-0.000055,(float)-0.000055,(float)-0.000056,(float)-0.000057,(float)-0.000057,
(float)-0.000056,(float)-0.000054,(float)-0.000054,(float)-0.000053,(float)-0.000053,(float)-0.000049,(float)-0.000045,(float)-0.000039,(float)-0.000031,(float)-0.000027,
(float)-0.000022,(float)-0.00002,(float)-0.000019,(float)-0.000018,(float)-0.000016,(float)-0.000015,(float)-0.000013,(float)-0.000012,(float)-0.000011,(float)-0.00001,
(float)-0.000007};
        #endregion

        #region "a diagram differences"
        /// <summary>
        /// Step to the next angle, e.g. 1.671715 - 1.671802 = -0.000087. Dividing (angle -
        /// aDiag[i]) by it gives the fraction of the way from entry i to entry i+1.
        /// </summary>
        private static readonly float[] aDiagDiff={(float)-0.000087,(float)-0.000069,(float)-0.000074,(float)-0.000083,(float)-0.000092,(float)-0.0001,(float)-0.000107,
(float)-0.000126,(float)-0.000141,(float)-0.000157,(float)-0.000187,(float)-0.000197,(float)-0.000193,(float)-0.00017,(float)-0.000136,(float)-0.000116,(float)-0.000113,
(float)-0.000108,(float)-0.000118,(float)-0.000127,(float)-0.000147,(float)-0.000178,(float)-0.000224,(float)-0.000261,(float)-0.00029,(float)-0.000324,(float)-0.000345,
(float)-0.000346,(float)-0.000325,(float)-0.000301,(float)-0.00031,(float)-0.000337,(float)-0.000372,(float)-0.000395,(float)-0.00041,(float)-0.000417,(float)-0.00046,
(float)-0.000556,(float)-0.00068,(float)-0.000812,(float)-0.000917,(float)-0.000986,(float)-0.001042,(float)-0.001098,(float)-0.001166,(float)-0.001236,(float)-0.001317,
(float)-0.001412,(float)-0.001526,(float)-0.001646,(float)-0.001791,(float)-0.001929,(float)-0.002051,(float)-0.002162,(float)-0.002271,(float)-0.002382,(float)-0.002515,
(float)-0.002657,(float)-0.002801,(float)-0.00296,(float)-0.003123,(float)-0.003303,(float)-0.003515,(float)-0.003747,(float)-0.003997,(float)-0.004269,(float)-0.004545,
(float)-0.004822,(float)-0.005101,(float)-0.005375,(float)-0.005641,(float)-0.00591,(float)-0.006214,(float)-0.006548,(float)-0.006928,(float)-0.007354,(float)-0.007796,
(float)-0.008236,(float)-0.008677,(float)-0.00913,(float)-0.009598,(float)-0.010151,(float)-0.010859,(float)-0.01175,(float)-0.012895,(float)-0.014335,(float)-0.01595,
(float)-0.017679,(float)-0.01947,(float)-0.021255,(float)-0.023073,(float)-0.025154,(float)-0.027498,(float)-0.030141,(float)-0.033146,(float)-0.036466,(float)-0.040022,
(float)-0.0438,(float)-0.047763,(float)-0.051815,(float)-0.055933,(float)-0.060062,(float)-0.064017,(float)-0.067553,(float)-0.070389,(float)-0.072255,(float)-0.073241,
(float)-0.07344,(float)-0.072815,(float)-0.071378,(float)-0.069087,(float)-0.065905,(float)-0.06209,(float)-0.05788,(float)-0.053501,(float)-0.049104,(float)-0.044949,
(float)-0.041138,(float)-0.037653,(float)-0.034465,(float)-0.031476,(float)-0.028688,(float)-0.026222,(float)-0.024104,(float)-0.022344,(float)-0.020861,(float)-0.019514,
(float)-0.018283,(float)-0.017154,(float)-0.016112,(float)-0.015187,(float)-0.014325,(float)-0.013483,(float)-0.012667,(float)-0.011889,(float)-0.011191,(float)-0.010582,
(float)-0.010029,(float)-0.009533,(float)-0.009096,(float)-0.008714,(float)-0.008426,(float)-0.008243,(float)-0.008152,(float)-0.008144,(float)-0.008189,(float)-0.008244,
(float)-0.008292,(float)-0.008344,(float)-0.008389,(float)-0.008447,(float)-0.008546,(float)-0.008669,(float)-0.00882,(float)-0.009001,(float)-0.009205,(float)-0.009434,
(float)-0.009698,(float)-0.009994,(float)-0.010329,(float)-0.010704,(float)-0.011113,(float)-0.011556,(float)-0.012043,(float)-0.012566,(float)-0.01314,(float)-0.013768,
(float)-0.014457,(float)-0.015212,(float)-0.016036,(float)-0.016942,(float)-0.01792,(float)-0.018982,(float)-0.020134,(float)-0.021384,(float)-0.022761,(float)-0.024249,
(float)-0.025856,(float)-0.027583,(float)-0.029458,(float)-0.031486,(float)-0.033637,(float)-0.035936,(float)-0.038371,(float)-0.040941,(float)-0.043624,(float)-0.046369,
(float)-0.04915,(float)-0.051905,(float)-0.054596,(float)-0.057137,(float)-0.059427,(float)-0.061385,(float)-0.062935,(float)-0.063996,(float)-0.064516,(float)-0.064463,
(float)-0.063832,(float)-0.062646,(float)-0.060989,(float)-0.058943,(float)-0.05657,(float)-0.053961,(float)-0.051181,(float)-0.048321,(float)-0.045427,(float)-0.042593,
(float)-0.039849,(float)-0.037232,(float)-0.034748,(float)-0.032428,(float)-0.030202,(float)-0.028025,(float)-0.025929,(float)-0.023908,(float)-0.022001,(float)-0.020307,
(float)-0.018839,(float)-0.017568,(float)-0.016461,(float)-0.015475,(float)-0.014517,(float)-0.013567,(float)-0.012638,(float)-0.011717,(float)-0.01084,(float)-0.01006,
(float)-0.009365,(float)-0.008746,(float)-0.008195,(float)-0.007686,(float)-0.007204,(float)-0.006749,(float)-0.006322,(float)-0.005918,(float)-0.005538,(float)-0.005187,
(float)-0.00486,(float)-0.004555,(float)-0.004272,(float)-0.00401,(float)-0.003772,(float)-0.003554,(float)-0.003353,(float)-0.003164,(float)-0.002987,(float)-0.002825,
(float)-0.002681,(float)-0.002555,(float)-0.002447,(float)-0.00235,(float)-0.002254,(float)-0.002153,(float)-0.002054,(float)-0.001955,(float)-0.001864,(float)-0.001776,
(float)-0.00169,(float)-0.001608,(float)-0.001528,(float)-0.001455,(float)-0.001384,(float)-0.001309,(float)-0.001236,(float)-0.001157,(float)-0.001074,(float)-0.000999,
(float)-0.00093,(float)-0.000872,(float)-0.000827,(float)-0.000796,(float)-0.000757,(float)-0.000718,(float)-0.000676,(float)-0.000637,(float)-0.000598,(float)-0.000566,
(float)-0.000528,(float)-0.00049,(float)-0.000449,(float)-0.000408,(float)-0.000369,(float)-0.000336,(float)-0.000311,(float)-0.000295,(float)-0.000292,(float)-0.000285,
(float)-0.000279,(float)-0.000268,(float)-0.000254,(float)-0.000238,(float)-0.000228,(float)-0.000216,(float)-0.000209,(float)-0.000209,(float)-0.000212,(float)-0.000212,
(float)-0.000215,(float)-0.000209,(float)-0.000205,(float)-0.000201,(float)-0.000198,(float)-0.000196,(float)-0.000184,(float)-0.000166,(float)-0.000144,(float)-0.000117,
(float)-0.000097,(float)-0.000082,(float)-0.000074,(float)-0.000071,(float)-0.000066,(float)-0.000061,(float)-0.000055,(float)-0.000048,(float)-0.000043,(float)-0.000042,
(float)-0.000036,(float)-0.000025};
        #endregion

        #region "r diagram differences"
        /// <summary>
        /// Step to the next radius, e.g. 0.459545 - 0.459549 = -0.000004. It is multiplied by the
        /// fraction from aDiagDiff to interpolate the boundary radius between two table points.
        /// </summary>
        private static readonly float[] rDiagDiff={(float)-0.000004,(float)-0.000032,(float)-0.000033,(float)-0.000016,(float)0.000012,(float)0.000051,(float)0.000064,(float)0.00005,
(float)0.000027,(float)-0.000003,(float)-0.000041,(float)-0.000048,(float)-0.000031,(float)0.000006,(float)0.00005,(float)0.000087,(float)0.000093,(float)0.00009,
(float)0.00007,(float)0.000047,(float)0.00003,(float)0.000015,(float)0.000004,(float)-0.000007,(float)-0.000016,(float)-0.000033,(float)-0.000047,(float)-0.00004,
(float)-0.000024,(float)-0.000002,(float)0,(float)-0.000017,(float)-0.000038,(float)-0.000055,(float)-0.000075,(float)-0.000088,(float)-0.00013,(float)-0.000185,
(float)-0.000258,(float)-0.000331,(float)-0.000389,(float)-0.000437,(float)-0.00048,(float)-0.000529,(float)-0.000586,(float)-0.00064,(float)-0.0007,(float)-0.000758,
(float)-0.000823,(float)-0.000888,(float)-0.000962,(float)-0.001034,(float)-0.001106,(float)-0.001178,(float)-0.00126,(float)-0.00134,(float)-0.001428,(float)-0.0015,
(float)-0.001563,(float)-0.00162,(float)-0.001671,(float)-0.001737,(float)-0.001819,(float)-0.001908,(float)-0.002008,(float)-0.002115,(float)-0.002221,(float)-0.00232,
(float)-0.002414,(float)-0.002498,(float)-0.002575,(float)-0.002659,(float)-0.00276,(float)-0.002882,(float)-0.003022,(float)-0.003187,(float)-0.003355,(float)-0.003523,
(float)-0.003691,(float)-0.003864,(float)-0.004035,(float)-0.004245,(float)-0.004533,(float)-0.004898,(float)-0.005364,(float)-0.005916,(float)-0.006475,(float)-0.006999,
(float)-0.007466,(float)-0.007851,(float)-0.008166,(float)-0.008473,(float)-0.008765,(float)-0.009021,(float)-0.009242,(float)-0.009405,(float)-0.009452,(float)-0.009362,
(float)-0.009124,(float)-0.008738,(float)-0.008215,(float)-0.007605,(float)-0.006913,(float)-0.006142,(float)-0.005307,(float)-0.004422,(float)-0.0035,(float)-0.002569,
(float)-0.001647,(float)-0.000761,(float)0.000058,(float)0.000759,(float)0.00134,(float)0.00179,(float)0.002116,(float)0.002326,(float)0.00244,(float)0.002477,
(float)0.002456,(float)0.002387,(float)0.002276,(float)0.002118,(float)0.001929,(float)0.001724,(float)0.001518,(float)0.00132,(float)0.001115,(float)0.000896,
(float)0.000665,(float)0.000426,(float)0.000195,(float)-0.000023,(float)-0.000243,(float)-0.000464,(float)-0.000684,(float)-0.000898,(float)-0.001091,(float)-0.001265,
(float)-0.001423,(float)-0.001571,(float)-0.001713,(float)-0.001843,(float)-0.001952,(float)-0.002046,(float)-0.002122,(float)-0.002189,(float)-0.002246,(float)-0.002284,
(float)-0.002303,(float)-0.002308,(float)-0.002304,(float)-0.002305,(float)-0.002315,(float)-0.002332,(float)-0.002354,(float)-0.002378,(float)-0.002401,(float)-0.002426,
(float)-0.002454,(float)-0.002486,(float)-0.002519,(float)-0.002551,(float)-0.002582,(float)-0.002613,(float)-0.002643,(float)-0.002671,(float)-0.002699,(float)-0.002727,
(float)-0.002753,(float)-0.002775,(float)-0.0028,(float)-0.002817,(float)-0.00283,(float)-0.00284,(float)-0.002844,(float)-0.002844,(float)-0.002836,(float)-0.002818,
(float)-0.002791,(float)-0.002753,(float)-0.002704,(float)-0.002639,(float)-0.002558,(float)-0.00246,(float)-0.002343,(float)-0.002204,(float)-0.002041,(float)-0.001851,
(float)-0.001634,(float)-0.001389,(float)-0.001116,(float)-0.000813,(float)-0.000483,(float)-0.000127,(float)0.000249,(float)0.000644,(float)0.001051,(float)0.001464,
(float)0.001879,(float)0.00229,(float)0.002692,(float)0.00308,(float)0.003454,(float)0.003806,(float)0.004137,(float)0.004444,(float)0.00473,(float)0.004993,
(float)0.005236,(float)0.005458,(float)0.005665,(float)0.005843,(float)0.005984,(float)0.006084,(float)0.006142,(float)0.006163,(float)0.006177,(float)0.006199,
(float)0.006233,(float)0.006279,(float)0.00633,(float)0.006355,(float)0.006341,(float)0.006291,(float)0.006196,(float)0.006073,(float)0.005953,(float)0.005837,
(float)0.005726,(float)0.005622,(float)0.005509,(float)0.005388,(float)0.005256,(float)0.005117,(float)0.004973,(float)0.004823,(float)0.004672,(float)0.004519,
(float)0.004369,(float)0.004223,(float)0.00408,(float)0.003943,(float)0.003813,(float)0.003684,(float)0.003559,(float)0.003432,(float)0.003312,(float)0.003206,
(float)0.003114,(float)0.003038,(float)0.002969,(float)0.002894,(float)0.002812,(float)0.002725,(float)0.002635,(float)0.002548,(float)0.002462,(float)0.002377,
(float)0.002289,(float)0.002204,(float)0.002125,(float)0.002043,(float)0.001957,(float)0.001865,(float)0.001765,(float)0.001655,(float)0.001552,(float)0.001458,
(float)0.001379,(float)0.001316,(float)0.001269,(float)0.001215,(float)0.001159,(float)0.0011,(float)0.001041,(float)0.000982,(float)0.000933,(float)0.000876,
(float)0.000816,(float)0.000751,(float)0.000685,(float)0.000621,(float)0.000567,(float)0.000527,(float)0.000502,(float)0.000496,(float)0.000487,(float)0.000478,
(float)0.000459,(float)0.000436,(float)0.000411,(float)0.000393,(float)0.000375,(float)0.000362,(float)0.000362,(float)0.000368,(float)0.000371,(float)0.000373,
(float)0.000366,(float)0.000359,(float)0.000354,(float)0.000348,(float)0.000344,(float)0.000325,(float)0.000294,(float)0.000255,(float)0.000206,(float)0.000173,
(float)0.000146,(float)0.00013,(float)0.000127,(float)0.000117,(float)0.000109,(float)0.000098,(float)0.000085,(float)0.000077,(float)0.000075,(float)0.000063,
(float)0.000046};
        #endregion

        #region "Planckian locus CCT markers"
        /// <summary>
        /// Temperatures that get a tick and a label on the Planckian locus. Each is a multiple of
        /// 100 inside 2000..15000, so it matches one computed locus point exactly, and the list is
        /// ascending like the computed points, as Plot_PlanckianLocus requires.
        /// </summary>
        private static readonly int[] PlanckianLocusCCTmarkers = {2000, 3000, 4000, 6000, 8000, 10000, 15000};
        #endregion

        #region "maximum and minimum values"
        /// <summary>
        /// Bounds of the locus tables. RepaintGraph intersects the visible window with them, so the
        /// per-pixel scan skips rows and columns that cannot lie inside the chart.
        /// </summary>
        private static readonly float upMaxDiag = (float)0.623366;
        private static readonly float vpMinDiag = (float)0.015848;
        private static readonly float vpMaxDiag = (float)0.586759;
        #endregion

        /// <summary>
        /// Slope of the straight edge between the first and last locus points: (0.506495 -
        /// 0.016477) / (0.623366 - 0.256864) ≈ 1.33701. IsCoorOnDiagram and GetCoorOnDiagram test
        /// points against this line in the angular wedge that the tables do not cover.
        /// </summary>
        private static readonly float dSlope = (float)1.3370131;

        #region "CIE RGB conversion matrices"
        /// <summary>
        /// 3x3 matrix that uvpToRGB applies to (X/Y, 1, Z/Y): row 1 gives red, row 2 green, row 3
        /// blue. For X/Y = Z/Y = 1 the rows sum to about 1.1317, 0.9483 and 0.9105.
        /// </summary>
        private static readonly double m11 = 2.041369;
        private static readonly double m12 = -0.5649464;
        private static readonly double m13 = -0.3446944;
        private static readonly double m21 = -0.969266;
        private static readonly double m22 = 1.8760108;
        private static readonly double m23 = 0.041556;
        private static readonly double m31 = 0.0134474;
        private static readonly double m32 = -0.1183897;
        private static readonly double m33 = 1.0154096;
        #endregion

        #endregion

        #region "Public procedures.Functions"

        /// <summary>
        /// Custom constructor for CIE1976chartCtl.
        /// </summary>
        public CIE1976chartCtl()
        {
            // InitializeComponent creates lblCoords and wires the Load, Paint, mouse and Resize
            // handlers; no drawing happens until Load.
            InitializeComponent();
            // Recorded now so the first OnEnabledChanged can tell whether Enabled really changed.
            EnabledPrev = this.Enabled;
        }

        #region "Procedures"
        /// <summary>
        /// First point at which RepaintGraph will draw. The base bitmap is forced because no layout
        /// has been measured yet, and every Graph_* field is still zero.
        /// </summary>
        private void CIE1976chartCtl_Load(System.Object sender, System.EventArgs e)
        {
            fControlLoaded = true;
            flagRedrawbmpDiagram = true;
            RepaintGraph();
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// Removes the crosshair when the pointer leaves the control, and Invalidate lets the Paint
        /// handler redraw without it. The coordinates label keeps its last text and visibility.
        /// </summary>
        private void CIE1976chartCtl_MouseLeave(object sender, System.EventArgs e)
        {
            if (ReferenceLines_Enabled)
            {
                ClearReferenceLines();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Repaints on a real change only. The base bitmap is reused: Plot_BaseDiagram and the
        /// lower alpha values in the plot methods give the faded look when the control is disabled.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (EnabledPrev != this.Enabled)
            {
                EnabledPrev = this.Enabled;
                RepaintGraph();
            }
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Marker shadow squares are drawn first. base.OnPaint then raises Paint, whose handler
        /// draws the measure line, zoom rectangle or crosshair above them. The cached composite is
        /// the BackgroundImage, so it is already painted beneath both.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Plot_MarkerShadows(ref g);
            base.OnPaint(e);
            g = null;
        }

        /// <summary>
        /// Draws only transient feedback, in a fixed priority: a running measurement hides the zoom
        /// rectangle and crosshair, and a running zoom hides the crosshair. Both tools wait until
        /// P2 has been set and differs from P1.
        /// </summary>
        private void CIE1976chartCtl_Paint(System.Object sender, System.Windows.Forms.PaintEventArgs e)
        {
            //sometimes the control just won't call this function (upon user edits and upon painting)
            //--> this.Invalidate() solves the problem.

            if (Measure_Running)
            {
                if (Measure_P1 != Measure_P2 && Measure_P2 != Point.Empty)
                {
                    DrawMeasureLine(e.Graphics);
                }
            }
            else if (Zoom_Running)
            {
                if (Zoom_P1 != Zoom_P2 && Zoom_P2 != Point.Empty)
                {
                    DrawZoomRectangle(Zoom_P1, Zoom_P2, e.Graphics);
                }
            }
            else if (ReferenceLines_Enabled && ReferenceLine_Pos != Point.Empty)
            {
                // The crosshair point is clamped to the plot rectangle, so the lines stay on the
                // plot when the pointer is in a margin; e.g. with Graph_Xpos 21, a pointer at x =
                // 5 puts the vertical line at x = 21.
                Point ref_Pos = ReferenceLine_Pos;
                if (ref_Pos.X < Graph_Xpos)
                {
                    ref_Pos.X = Convert.ToInt32(Graph_Xpos);
                }
                else if (ref_Pos.X > Graph_Xpos + Graph_Width)
                {
                    ref_Pos.X = Convert.ToInt32(Graph_Xpos + Graph_Width);
                }
                if (ref_Pos.Y < Graph_Ypos)
                {
                    ref_Pos.Y = Convert.ToInt32(Graph_Ypos);
                }
                else if (ref_Pos.Y > Graph_Ypos + Graph_Height)
                {
                    ref_Pos.Y = Convert.ToInt32(Graph_Ypos + Graph_Height);
                }
                // A full-height vertical line and a full-width horizontal line through the clamped
                // point.
                e.Graphics.DrawLine(Pens.Black, new Point(ref_Pos.X, Convert.ToInt32(Graph_Ypos)), new Point(ref_Pos.X, Convert.ToInt32(Graph_Ypos + Graph_Height)));
                e.Graphics.DrawLine(Pens.Black, new Point(Convert.ToInt32(Graph_Xpos), ref_Pos.Y), new Point(Convert.ToInt32(Graph_Xpos + Graph_Width), ref_Pos.Y));
            }
        }

        //Graph bitmap with edges and wavelengths enabled/disabled
        private void RepaintGraph()
		{
            // RepaintGraph works in two stages: if flagRedrawbmpDiagram is set, it rebuilds the
            // base layer and plot layout, then it always builds a new composite with the overlays.
            // A zero-size client area returns first, because both bitmaps need positive sizes.
            if (this.ClientRectangle.Width == 0 || this.ClientRectangle.Height == 0)
                return;

            // Before Load, nothing is drawn and the flag stays set, so the first call after Load
            // performs the full rebuild.
            if (fControlLoaded == false)
                return;


            //-----------------------------------------
            //  Draw base diagram
            //-----------------------------------------
            if (flagRedrawbmpDiagram)
            {
                // The old base layer can be released here because BackgroundImage holds
                // bmpDiagram, not this bitmap.
                if (bmpBaseDiagram != null)
                    bmpBaseDiagram.Dispose();
                bmpBaseDiagram = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);

                Graphics gb = Graphics.FromImage(bmpBaseDiagram);

                gb.Clear(vBackColor);

                // A hidden control keeps only a cleared base layer and returns before composing.
                // flagRedrawbmpDiagram stays true, so the next call while visible rebuilds it
                // fully.
                if (this.Visible == false)
                {
                    gb.Dispose();
                    return;
                }

                //--------------------------------------------------------------
                //  Variables
                //--------------------------------------------------------------
                
                if (Zoom_ScaleFactor == 1)
                    txtWidth = gb.MeasureString("0.7", vTextFont).Width;
                else
                {
                    // When zoomed, the left margin is sized for a label with as many decimals as
                    // the tick step needs, capped at 3. E.g. a span of 0.175 gives a step of
                    // 0.025, CountDecimals returns 3, and "0.001" is measured.
                    float div = (GraphData_Upend - GraphData_Upini) / 7;
                    int decs = CountDecimals(div);
                    if (decs > 3) { decs = 3; }

                    txtWidth = gb.MeasureString((1 / Math.Pow(10,decs)).ToString(), vTextFont).Width;
                }
                    
                txtHeight = gb.MeasureString("0.7", vTextFont).Height;

                // The plot rectangle follows from the label size. E.g. a 400x400 client with
                // txtWidth 18 and txtHeight 14 gives Xpos 21, Ypos 7, Width 400 - 21 - 9 = 370 and
                // Height 400 - 7 - 14 - 2 = 377.
                Graph_Xpos = txtWidth + 3;
                Graph_Ypos = txtHeight / 2;
                Graph_Width = this.ClientRectangle.Width - Graph_Xpos - txtWidth / 2;
                Graph_Height = this.ClientRectangle.Height - Graph_Ypos - txtHeight - 2;
                //--------------------------------------------------------------

                float sstepX = (GraphData_Upend - GraphData_Upini) / Graph_Width;
                // One pixel expressed in chart units, used as the scan step for the fill; e.g. 0.7
                // / 370 ≈ 0.00189 u' per column, so the scan visits roughly one point per pixel.
                float sstepY = (GraphData_Vpend - GraphData_Vpini) / Graph_Height;

                //--------------------------------------------------------------
                //  Draw "Altelix" sentence
                //--------------------------------------------------------------

                Font fontSentence = new Font("Arial", 13 * Graph_Width / 200, FontStyle.Bold);
                Brush fontBrush;

                // Packed brightness test: R*65536 + G*256 + B below 8421504, which is what
                // (128,128,128) packs to, counts as dark and gets text 5% lighter than the
                // background; otherwise the text is 5% darker, so it stays faint on either kind of
                // background.
                if ((int)(vBackColor.R * 65536 + vBackColor.G * 256 + vBackColor.B) < 8421504)        //c6 -> 8421504
                    fontBrush = new SolidBrush(GetColorVariation(vBackColor, 5));
                else
                    fontBrush = new SolidBrush(GetColorVariation(vBackColor, -5));

                // Watermark text near the top-left of the plot, in a bold font scaled with the
                // plot width at 13 points per 200 pixels.
                gb.DrawString("Altelix Enterprises Ltd.", fontSentence, fontBrush, Convert.ToSingle(Graph_Xpos+5), Convert.ToSingle(Graph_Ypos + Graph_Height - 0.98 * Graph_Height - 1));
                //End draw


                fontSentence.Dispose();
                fontBrush.Dispose();
                // Places lblCoords using the layout just measured. Plot_CoordinatesBackground
                // later clones the base layer at the label's bounds, so the label must be
                // positioned first.
                RepositionCoordinatesBox(gb);

                //--------------------------------------------------------------
                //  Draw grid
                //--------------------------------------------------------------
                
                if (vShowGrid)
                    Plot_Grid(ref gb);

                //--------------------------------------------------------------
                //  Generate CIE 1976 chart diagram
                //--------------------------------------------------------------

                clsLockBitmap pBitmap = new clsLockBitmap(bmpBaseDiagram);
                // The base bitmap is locked for direct pixel writes from the worker threads and
                // stays locked until UnlockBits after both have joined.
                pBitmap.LockBits();
                

                //fast loop using multi-threading
                float yStart = vpMinDiag;
                float yEnd = vpMaxDiag;
                float xEnd = upMaxDiag;
                // The scan range is the visible window intersected with the table bounds:
                // unzoomed, rows run from 0.015848 to 0.586759; zoomed to v' 0.3..0.5, they run
                // from 0.3 to 0.5. CalculateDiagram finds the left end of each row.
                if (GraphData_Vpini > yStart) { yStart = GraphData_Vpini; }
                if (GraphData_Vpend < yEnd) { yEnd = GraphData_Vpend; }
                if (GraphData_Upend < xEnd) { xEnd = GraphData_Upend; }

                // The v' range is split at its midpoint between two threads. The first thread
                // takes yStart..yHalf and the second yHalf..yEnd.
                float yHalf = ((yEnd-yStart)/2 + yStart);
                Thread[] tcalc = new Thread[2];
                // Both lambdas capture the same local pBitmap, so both threads write into one
                // locked bitmap, each in its own band of rows.
                tcalc[0] = new Thread(new ThreadStart(() => CalculateDiagram(yStart,yHalf,xEnd,sstepY,sstepX,ref pBitmap)));
                tcalc[1] = new Thread(new ThreadStart(() => CalculateDiagram(yHalf,yEnd,xEnd,sstepY,sstepX,ref pBitmap)));


                for (int i = 0; i < 2; i++)
                {
                    tcalc[i].Start();
                }
                // Both threads must finish before UnlockBits, and before the base layer is copied
                // into the composite below.
                for (int i = 0; i < 2; i++)
                {
                    tcalc[i].Join();
                }
                pBitmap.UnlockBits();
                gb.Dispose();
                // Cleared only after a complete rebuild; the early returns above leave it set.
                flagRedrawbmpDiagram = false;

            }//.End generate diagram


            //--------------------------------------------------------------
            //  Draw extra components
            //--------------------------------------------------------------
            
            Bitmap OldDiagram = bmpDiagram;
            // The overlay stage runs on every call. It starts from a fresh bitmap, copies the base
            // layer and draws the enabled overlays on top; the order of calls decides what covers
            // what.
            bmpDiagram = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            Graphics g = Graphics.FromImage(bmpDiagram);

            g.Clear(BackColor);

            Plot_BaseDiagram(ref g);

            if (vShowEdges)
                Plot_ChartEdges(ref g);

            if (vShowVectors)
                Plot_Vectors(ref g);

            if (vGamutEnabled)
                Plot_Gamut(ref g);

            if (vShowPlanckianLocus)
                Plot_PlanckianLocus(ref g);

            // Margins are wiped after the diagram, edges, vectors, gamut and locus, so anything
            // those drew past the plot is hidden. The axes, grid and wavelength labels come after
            // the wipe because they must show in the margins.
            DrawClearDiagramOutbounds(ref g);

            Plot_Axis(ref g);

            if (vShowGrid)
                Plot_Grid(ref g);


            if (vShowWavelengths)
                Plot_Wavelengths(ref g);

            // Puts a translucent panel under the coordinates label; the label's bounds were set
            // during the base rebuild or by a legend flip.
            Plot_CoordinatesBackground(ref g, ref bmpBaseDiagram);

            // Markers are child labels, not pixels in the bitmap, so they are moved to match the
            // current mapping instead of being drawn.
            RepositionMarkers();

            // BackgroundImage switches to the new composite before the old one is released.
            this.BackgroundImage = bmpDiagram;
            if (OldDiagram != null)
                OldDiagram.Dispose();

            g.Dispose();
            // The crosshair position belongs to the previous layout, so it is dropped.
            if (ReferenceLines_Enabled)
            {
                ClearReferenceLines();
            }
            // Refresh paints synchronously, so the new background and the Paint-handler extras
            // appear before this method returns.
            this.Refresh();
        }

        /// <summary>
        /// Sizes lblCoords to fit three lines of a sample coordinate string plus 10% width, then
        /// puts it at the top-right or top-left corner of the plot according to LegendPosition.
        /// Without a Graphics it creates its own from bmpBaseDiagram and disposes it, so that
        /// bitmap must already exist.
        /// </summary>
        private void RepositionCoordinatesBox(Graphics gb=null)
        {
            Graphics OwnGraphics = null;
            if (gb == null) { gb = OwnGraphics = Graphics.FromImage(bmpBaseDiagram); }
            SizeF txtSize = gb.MeasureString("u': 0.1234 ",lblCoords.Font);
            lblCoords.Size = new Size((int)(txtSize.Width * 1.1), (int)(txtSize.Height * 3.1)+2);

            if (LegendPosition == eLegendPosition.RIGHT)
            {
                lblCoords.Location = new Point((int)(Graph_Xpos + Graph_Width - lblCoords.Size.Width), (int)(Graph_Ypos + 5));
            }
            else
            {
                lblCoords.Location = new Point((int)(Graph_Xpos + 5), (int)(Graph_Ypos + 5));
            }
            if (OwnGraphics != null) { OwnGraphics.Dispose(); }
        }

        /// <summary>
        /// Fills the coloured chart for rows yStart..yEnd inclusive. Each v' maps to one pixel row,
        /// and u' is scanned from the row start to xEnd in steps of one pixel. A point accepted by
        /// IsCoorOnDiagram gets its colour from uvpToRGB, with negative channels set to 0 and then
        /// scaled so the largest is 255. Runs on the worker threads started by RepaintGraph and
        /// reads the layout fields without writing them.
        /// </summary>
        private void CalculateDiagram(float yStart,float yEnd,float xEnd,float sstepY,float sstepX,ref clsLockBitmap pBitmap)
        {
            float xx,yy,Xp,Yp,LineXStart;
            bool AtLeastOnePixelDrawn = false;

            float xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
            float yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);

            for (yy = yStart; yy <= yEnd; yy += sstepY)
            {
                AtLeastOnePixelDrawn = false;
                // Pixel row for this v', counted upward from the bottom edge of the plot.
                Yp = Graph_Ypos + Graph_Height - (yy - GraphData_Vpini) * yfactor;

                // GetXStart gives a table-based starting u' for the row, raised to the window's
                // left edge when the window starts further right. Every point from there on is
                // tested with IsCoorOnDiagram.
                LineXStart = GetXStart(yy);
                if (GraphData_Upini > LineXStart) { LineXStart = GraphData_Upini; }

                for (xx = LineXStart; xx <= xEnd; xx += sstepX)
                {
                    // Once a row has entered the chart, the first point outside it ends the row,
                    // because the region is treated as one span per row. Points before the entry
                    // are skipped without ending the row.
                    if (IsCoorOnDiagram(xx, yy))
                    {
                        AtLeastOnePixelDrawn = true;

                        // The colour depends on chromaticity only, with luminance fixed; a traced
                        // example is given at uvpToRGB.
                        sRGB rgbColor = uvpToRGB(xx, yy);

                        //Restrict all RGB values to >= 0
                        if (rgbColor.Red < 0)
                            rgbColor.Red = 0;
                        if (rgbColor.Green < 0)
                            rgbColor.Green = 0;
                        if (rgbColor.Blue < 0)
                            rgbColor.Blue = 0;

                        //Normalize RGB values
                        NormalizeRGB(ref rgbColor.Red, ref rgbColor.Green, ref rgbColor.Blue);

                        //Draw Pixel
                        Xp = Graph_Xpos + (xx - GraphData_Upini) * xfactor;
                        // Convert.ToInt32 rounds to the nearest whole pixel, half to even, for
                        // both coordinates.
                        pBitmap.SetPixel(Convert.ToInt32(Xp), Convert.ToInt32(Yp), Color.FromArgb(Convert.ToInt32(rgbColor.Red), Convert.ToInt32(rgbColor.Green), Convert.ToInt32(rgbColor.Blue)));
                    }
                    else
                        if (AtLeastOnePixelDrawn) { break; }    //To be faster!

                }

            }
        }

        #region "Mouse Functions"
        /// <summary>
        /// Stores the release point in chart units before base.OnMouseUp raises MouseUp, so the
        /// handlers and outside subscribers already see the new Currentup/Currentvp.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
		{
            vCurrentupvp = GetCIEUpVp(e.X, e.Y);

			base.OnMouseUp(e);
		}

        /// <summary>
        /// Same as OnMouseUp: the press point is stored before MouseDown handlers, including the
        /// zoom and measure handler, are raised.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
            vCurrentupvp = GetCIEUpVp(e.X, e.Y);

			base.OnMouseDown(e);
		}
        #endregion

        #region "Resize function"
        /// <summary>
        /// Rebuilds the base layer for the new size. The rebuild is skipped while the hosting form
        /// is minimised, and when no form is found.
        /// </summary>
        private void CIEchartCtrl_Resize(object sender, System.EventArgs e)
        {
            if (this.Parent != null)
            {
                Form Mainform = this.Parent.FindForm();
                if (Mainform == null)
                {
                    return;
                }

                if (Mainform.WindowState != FormWindowState.Minimized)
                {
                    flagRedrawbmpDiagram = true;
                    RepaintGraph();
                }
            }
        }
        #endregion

        #region "Zoom"

        /// <summary>
        /// Left button: any left click finishes a running measurement, shows the result and stops
        /// the tool. Otherwise a click with ControlKeyPressed set by the host starts a measurement
        /// at the click, and a plain click starts a zoom drag if another zoom step is allowed. The
        /// right button drops the crosshair.
        /// </summary>
        private void CIEchartCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (Measure_Running)
                {
                    PointF p1 = CartesianPoint2CIEPoint(Measure_P1);
                    PointF p2 = CartesianPoint2CIEPoint(Measure_P2);
                    // Shows both end points in chart units and the distances from
                    // Measure_GetDistanceInfo, modally over the control.
                    MessageBox.Show(this, "P1: " + p1.X.ToString("0.0000") + ", " + p1.Y.ToString("0.0000") + Environment.NewLine +
                        "P2: " + p2.X.ToString("0.0000") + ", " + p2.Y.ToString("0.0000") + Environment.NewLine + Environment.NewLine +
                        "Disatances: " + Environment.NewLine + Measure_GetDistanceInfo(), "Distance between points",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);

                    Measure_Stop();
                    this.Invalidate(); //Clears the temporary line
                    return;
                }
                if (fControlKey)
                {
                    if (Measure_Running == false) { Measure_Start(e.Location); }
                }
                else
                {
                    // Same limit as the wheel: a drag zoom starts only while the scale factor
                    // minus one step stays above 0.02, e.g. allowed at 0.5 but refused at 0.08.
                    if (Zoom_ScaleFactor - Zoom_ScaleStep > Zoom_MaxScaleFactor)   //If the scale factor is too small, zoom in will not be allowed
                    {
                        Zoom_P1 = e.Location;
                        Zoom_P2 = Point.Empty;
                        Zoom_Running = true;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (ReferenceLines_Enabled)
                {
                    ClearReferenceLines();
                }
            }
        }

        /// <summary>
        /// Ends a zoom drag. The rectangle must be at least 5 px in both directions; a smaller drag
        /// only cancels. Otherwise the pixel corners are converted through the current window into
        /// the new u'/v' window, and the base is rebuilt.
        /// </summary>
        private void CIEchartCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            //Zoom function first
            if (Zoom_Running)
            {
                bool flagRedraw = false;
                if (Zoom_P1 != Zoom_P2 && Zoom_P2 != Point.Empty && Math.Abs(Zoom_P1.X - Zoom_P2.X) >= 5 && Math.Abs(Zoom_P1.Y - Zoom_P2.Y) >= 5)
                {
                    // At scale 1 the current window is the full 0..0.7 range starting at 0, so the
                    // constants stand in for the span and the start.
                    float diff0 = Zoom_ScaleFactor == 1D ? 0.7f : GraphData_Upend - GraphData_Upini;
                    float diff1 = Zoom_ScaleFactor == 1D ? 0.7f : GraphData_Vpend - GraphData_Vpini;
                    float W1 = Zoom_ScaleFactor == 1D ? 0 : GraphData_Upini;
                    float W2 = Zoom_ScaleFactor == 1D ? 0 : GraphData_Vpini;

                    // Worked example at scale 1 with Graph_Xpos 20 and Graph_Width 400: a drag
                    // from x = 120 to 220 gives Upini = 0.7 * 100/400 = 0.175 and Upend = 0.7 *
                    // 200/400 = 0.35.
                    GraphData_Upini = W1 + diff0 * ((Math.Min(Zoom_P1.X, Zoom_P2.X) - Graph_Xpos) / Graph_Width);
                    GraphData_Upend = W1 + diff0 * ((Math.Max(Zoom_P1.X, Zoom_P2.X) - Graph_Xpos) / Graph_Width);

                    // Screen Y grows downward, so the lower corner (larger Y) gives Vpini and the
                    // upper corner gives Vpend.
                    GraphData_Vpini = W2 + diff1 * ((Graph_Ypos + Graph_Height - Math.Max(Zoom_P1.Y, Zoom_P2.Y)) / Graph_Height);
                    GraphData_Vpend = W2 + diff1 * ((Graph_Ypos + Graph_Height - Math.Min(Zoom_P1.Y, Zoom_P2.Y)) / Graph_Height);

                    flagRedrawbmpDiagram = true;
                    // The scale factor follows the u' span only, e.g. 0.175 / 0.7 = 0.25.
                    Zoom_ScaleFactor = (GraphData_Upend - GraphData_Upini) / 0.7f;
                    flagRedraw = true;
                }
                Zoom_P1 = Point.Empty;
                Zoom_P2 = Point.Empty;
                Zoom_Running = false;
                if (flagRedraw) { RepaintGraph(); }
            }
        }

        /// <summary>
        /// Wheel up zooms in one step and wheel down zooms out one step. Each step finds the chart
        /// point (vx, vy) under the cursor, sets the new lower bounds to vx - vx * factor and vy -
        /// vy * factor, and adds 0.7 * factor for the upper bounds. From the full view with the
        /// cursor at u' 0.35: factor 0.93, Upini = 0.35 - 0.3255 = 0.0245, Upend = 0.0245 + 0.651 =
        /// 0.6755, so 0.35 stays mid-plot.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            bool flagRepaint = false;
            if (e.Delta > 0)
            {
                if (Zoom_ScaleFactor - Zoom_ScaleStep > Zoom_MaxScaleFactor)   //If the scale factor is too small, zoom in will not be allowed
                {
                    flagRepaint = true;
                    Zoom_ScaleFactor -= Zoom_ScaleStep;
                    float fx = (e.X - Graph_Xpos) / Graph_Width;
                    float fy = (Graph_Height - e.Y + Graph_Ypos) / Graph_Height;
                    float vx = GraphData_Upini + fx * (GraphData_Upend - GraphData_Upini);
                    float vy = GraphData_Vpini + fy * (GraphData_Vpend - GraphData_Vpini);
                    GraphData_Upini = vx - vx * Zoom_ScaleFactor;
                    GraphData_Vpini = vy - vy * Zoom_ScaleFactor;
                }
            }
            else if (e.Delta < 0)
            {
                // At the full view (factor 1), zooming out gives Upini = vx - vx * 1 = 0 and the
                // same 0..0.7 window, so the view cannot grow past the full range.
                if (Zoom_ScaleFactor <= 1)
                {
                    flagRepaint = true;
                    Zoom_ScaleFactor += Zoom_ScaleStep; if (Zoom_ScaleFactor > 1) { Zoom_ScaleFactor = 1; }
                    float fx = (e.X - Graph_Xpos) / Graph_Width;
                    float fy = (Graph_Height - e.Y + Graph_Ypos) / Graph_Height;
                    float vx = GraphData_Upini + fx * (GraphData_Upend - GraphData_Upini);
                    float vy = GraphData_Vpini + fy * (GraphData_Vpend - GraphData_Vpini);
                    GraphData_Upini = vx - vx * Zoom_ScaleFactor;
                    GraphData_Vpini = vy - vy * Zoom_ScaleFactor;
                }
            }
            if (flagRepaint)
            {
                // Both spans are 0.7 * factor, so wheel zoom keeps equal u' and v' spans.
                float par1 = 0.7f * Zoom_ScaleFactor;
                float par2 = 0.7f * Zoom_ScaleFactor;

                GraphData_Upend = GraphData_Upini + par1;
                GraphData_Vpend = GraphData_Vpini + par2;

                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Updates the crosshair and live coordinates, then the zoom or measure end point, and
        /// invalidates once so the Paint handler redraws all transient lines together.
        /// </summary>
        private void CIEchartCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            bool flagInvalidate = false;
            if (ReferenceLines_Enabled)
            {
                Point ref_Pos = e.Location;
                suvp uvp = GetCIEUpVp(e.X, e.Y);
                // GetCIEUpVp returns -1 for both values when the point is outside 0..0.7; dashes
                // are shown instead.
                if (uvp.up == -1)
                {
                    lblCoords.Text = "u': -" + Environment.NewLine + "v': -";
                }
                else
                {
                    lblCoords.Text = "u': " + uvp.up.ToString() + Environment.NewLine + "v': " + uvp.vp.ToString();
                }
                lblCoords.Visible = true;
                ReferenceLine_Pos = ref_Pos;

                flagInvalidate = true;

                //If moved over the coordinates legend, move the legend to the other side
                if (e.X >= lblCoords.Left - 3 && e.X <= lblCoords.Left + lblCoords.Width + 3
                   && e.Y >= lblCoords.Top - 3 && e.Y <= lblCoords.Top + lblCoords.Height + 3)
                {
                    // Within 3 px of the coordinates label, the label jumps to the opposite top
                    // corner, out of the pointer's way. RepaintGraph is needed because the
                    // translucent panel behind the label is part of the composite.
                    if (LegendPosition == eLegendPosition.LEFT) { LegendPosition = eLegendPosition.RIGHT; } else { LegendPosition = eLegendPosition.LEFT; }
                    RepositionCoordinatesBox();
                    RepaintGraph();
                }

            }
            else
            {
                ReferenceLine_Pos = Point.Empty;
            }

            if (Zoom_Running)
            {
                Point zoom_Pos = e.Location;
                // The zoom corner is clamped to the plot rectangle before it is squared.
                if (zoom_Pos.X < Graph_Xpos) { zoom_Pos.X = (int)Graph_Xpos; }
                if (zoom_Pos.X > Graph_Xpos + Graph_Width) { zoom_Pos.X = (int)(Graph_Xpos + Graph_Width); }
                if (zoom_Pos.Y < Graph_Ypos) { zoom_Pos.Y = (int)Graph_Ypos; }
                if (zoom_Pos.Y > Graph_Ypos + Graph_Height) { zoom_Pos.Y = (int)(Graph_Ypos + Graph_Height); }



                //Fix the rectangle to square
                if (Math.Abs(zoom_Pos.X - Zoom_P1.X) < Math.Abs(zoom_Pos.Y - Zoom_P1.Y))
                {
                    // Forces a square: the larger drag offset is cut to the smaller one, keeping
                    // its direction. E.g. P1 (100,100) and pointer (140,190): |dx| 40 < |dy| 90,
                    // so Y becomes 100 + 40 = 140. Dividing and multiplying by 0.7 leaves the
                    // offset unchanged apart from rounding.
                    if (zoom_Pos.Y < Zoom_P1.Y)
                    {
                        zoom_Pos.Y = Zoom_P1.Y - (int)Math.Round(Math.Abs(Convert.ToSingle(zoom_Pos.X - Zoom_P1.X)) / 0.7f * 0.7f);
                    }
                    else
                    {
                        zoom_Pos.Y = Zoom_P1.Y + (int)Math.Round(Math.Abs(Convert.ToSingle(zoom_Pos.X - Zoom_P1.X)) / 0.7f * 0.7f);
                    }

                }
                else
                {
                    if (zoom_Pos.X < Zoom_P1.X)
                    {
                        zoom_Pos.X = Zoom_P1.X - (int)Math.Round(Math.Abs(Convert.ToSingle(zoom_Pos.Y - Zoom_P1.Y)) / 0.7f * 0.7f);
                    }
                    else
                    {
                        zoom_Pos.X = Zoom_P1.X + (int)Math.Round(Math.Abs(Convert.ToSingle(zoom_Pos.Y - Zoom_P1.Y)) / 0.7f * 0.7f);
                    }
                }

                Zoom_P2 = zoom_Pos;

                flagInvalidate = true;
            }
            if (Measure_Running)
            {
                // The measure end point is clamped to the plot rectangle the same way.
                Point m_Pos = e.Location;
                if (m_Pos.X < Graph_Xpos) { m_Pos.X = (int)Graph_Xpos; }
                if (m_Pos.X > Graph_Xpos + Graph_Width) { m_Pos.X = (int)(Graph_Xpos + Graph_Width); }
                if (m_Pos.Y < Graph_Ypos) { m_Pos.Y = (int)Graph_Ypos; }
                if (m_Pos.Y > Graph_Ypos + Graph_Height) { m_Pos.Y = (int)(Graph_Ypos + Graph_Height); }

                Measure_P2 = m_Pos;
                flagInvalidate = true;
            }
            if (flagInvalidate) { this.Invalidate(); }
        }

        /// <summary>
        /// Normalises the two corners into a rectangle with positive width and height and draws it
        /// with a 3-on, 3-off dash. The Paint handler calls it on each invalidate while a drag
        /// runs.
        /// </summary>
        private void DrawZoomRectangle(Point p1, Point p2, Graphics g)
        {
            Rectangle rect = default(Rectangle);

            #region "Real point1 and point2 calculation"

            if (p1.X < p2.X)
            {
                rect.X = p1.X;
                rect.Width = p2.X - p1.X;
            }
            else
            {
                rect.X = p2.X;
                rect.Width = p1.X - p2.X;
            }

            if (p1.Y < p2.Y)
            {
                rect.Y = p1.Y;
                rect.Height = p2.Y - p1.Y;
            }
            else
            {
                rect.Y = p2.Y;
                rect.Height = p1.Y - p2.Y;
            }
            #endregion


            Pen pencil = new Pen(Color.Black, 1);
            pencil.DashPattern = new float[] { 3, 3 };
            g.DrawRectangle(pencil, rect);
            pencil.Dispose();
        }
        #endregion

        #region "Measure Tool"
        /// <summary>
        /// Draws the measurement line, then a short leader and the distance text in the Planckian
        /// locus colour beside the end point. The text goes right of the end when the line runs
        /// left to right, and left of it otherwise.
        /// </summary>
        private void DrawMeasureLine(Graphics g)
        {
            Point p1 = Measure_P1;
            Point p2 = Measure_P2;

            Pen pencil = new Pen(Color.Black, 1);
            Pen locusPencil = new Pen(vPlanckianLocusColor);
            Brush locusBrush = new SolidBrush(vPlanckianLocusColor);
            g.DrawLine(pencil, p1, p2);

            string txt = Measure_GetDistanceInfo();
            SizeF txtSize = g.MeasureString(txt, this.Font);
            if (p2.X > p1.X)
            {
                PointF txtP = new PointF(p2.X + 7, p2.Y - txtSize.Height - 5);
                g.DrawLine(locusPencil, p2, new Point(p2.X + 5, p2.Y - 5));
                g.DrawLine(locusPencil, new Point(p2.X + 5, p2.Y - (int)txtSize.Height - 5), new Point(p2.X + 5, p2.Y - 5));
                g.DrawString(txt, this.Font, locusBrush, txtP);
            }
            else
            {
                PointF txtP = new PointF(p2.X - txtSize.Width - 7, p2.Y - txtSize.Height - 5);
                g.DrawLine(locusPencil, p2, new Point(p2.X - 5, p2.Y - 5));
                g.DrawLine(locusPencil, new Point(p2.X - 5, p2.Y - (int)txtSize.Height - 5), new Point(p2.X - 5, p2.Y - 5));
                g.DrawString(txt, this.Font, locusBrush, txtP);
            }
            pencil.Dispose();
            locusPencil.Dispose();
            locusBrush.Dispose();
        }

        #endregion

        #region "Reference Lines Tool"
        /// <summary>
        /// Draws an XOR frame through ControlPaint, which works in screen coordinates, hence
        /// PointToScreen. Drawing the same frame again restores the screen.
        /// </summary>
        private void DrawReversibleRectangle(Point p1, Point p2)
        {
            Rectangle rect = default(Rectangle);

            #region "Real point1 and point2 calculation"
            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);

            if (p1.X < p2.X)
            {
                rect.X = p1.X;
                rect.Width = p2.X - p1.X;
            }
            else
            {
                rect.X = p2.X;
                rect.Width = p1.X - p2.X;
            }

            if (p1.Y < p2.Y)
            {
                rect.Y = p1.Y;
                rect.Height = p2.Y - p1.Y;
            }
            else
            {
                rect.Y = p2.Y;
                rect.Height = p1.Y - p2.Y;
            }
            #endregion

            ControlPaint.DrawReversibleFrame(rect, Color.Black, FrameStyle.Dashed);
        }

        private void ClearReferenceLines()
        {
            ReferenceLine_Pos = Point.Empty;
        }

        /// <summary>
        /// Same screen-coordinate XOR approach for a single red line.
        /// </summary>
        private void DrawReversibleLine(Point p1, Point p2)
        {
            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);
            ControlPaint.DrawReversibleLine(p1, p2, Color.Red);
        }
        #endregion

        #region "Diagram painting functions"

        /// <summary>
        /// Copies the base layer into the composite. When the control is disabled, the ColorMatrix
        /// scales alpha to 35%, so the chart shows faded over the cleared background.
        /// </summary>
        private void Plot_BaseDiagram(ref Graphics g)
        {
            if (this.Enabled)
            {
                g.DrawImageUnscaled(bmpBaseDiagram, 0, 0);
            }
            else
            {
                ColorMatrix colorMatrix = new ColorMatrix();
                colorMatrix.Matrix33 = 0.35F; // opacity 35%
                ImageAttributes imgAttrib = new ImageAttributes();
                imgAttrib.SetColorMatrix(
                    colorMatrix, 
                    ColorMatrixFlag.Default,
                    ColorAdjustType.Bitmap);
                g.DrawImage(
                    bmpBaseDiagram, 
                    new Rectangle(0, 0, bmpDiagram.Width, bmpDiagram.Height),
                    0, 
                    0, 
                    bmpBaseDiagram.Width, 
                    bmpBaseDiagram.Height, 
                    GraphicsUnit.Pixel, 
                    imgAttrib);
            }
        }

        /// <summary>
        /// Builds a panel the size of lblCoords. The base pixels under the label are cloned, then
        /// CopyAlpha overwrites every pixel with the white mask colour at alpha 160, and the result
        /// is drawn at the label position, lightening what lies behind the text.
        /// </summary>
        private void Plot_CoordinatesBackground(ref Graphics g,ref Bitmap ImgOrig)
        {
            Bitmap bmpMask = new Bitmap(lblCoords.Size.Width, lblCoords.Size.Height);
            Graphics gMask = Graphics.FromImage(bmpMask);

            gMask.Clear(Color.White);
            Bitmap bmpBack = ImgOrig.Clone(new Rectangle(lblCoords.Left, lblCoords.Top, lblCoords.Size.Width, lblCoords.Size.Height), ImgOrig.PixelFormat);
            Graphics gBack = Graphics.FromImage(bmpBack);
            CopyAlpha(ref bmpBack, ref bmpMask, 160);
            g.DrawImageUnscaled(bmpBack, lblCoords.Location);

            gMask.Dispose();
            gBack.Dispose();
            bmpMask.Dispose();
            bmpBack.Dispose();
        }

        /// <summary>
        /// Draws the bottom and left axes with labels at Upini, Upini + span/7, and so on up to
        /// Upend. The loop end has a 0.0001 tolerance, so float drift does not drop the last label.
        /// Labels are rounded to the decimals CountDecimals reports for the step, capped at 3, e.g.
        /// 0, 0.1, ..., 0.7 in the full view.
        /// </summary>
        private void Plot_Axis(ref Graphics g)
        {
            // In the disabled state the axes and labels are drawn at alpha 110 instead of fully
            // opaque.
            int alpha = this.Enabled ? 255 : 110;
            Pen pencil = new Pen(Color.FromArgb(alpha, vForeColor), 1);
            Brush brush = new SolidBrush(Color.FromArgb(alpha, vForeColor));

            g.DrawLine(pencil, Graph_Xpos, Graph_Ypos + Graph_Height, Graph_Xpos + Graph_Width, Graph_Ypos + Graph_Height);
            float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
            float div = (GraphData_Upend - GraphData_Upini) / 7;
            int decs = CountDecimals(div);
            if (decs > 3) { decs = 3; }
            for (float i = GraphData_Upini; i <= GraphData_Upend + 0.0001f; i += div)
            {
                string txt = Math.Round(i, decs).ToString();
                if (i == GraphData_Upini)
                    g.DrawString(txt, vTextFont, brush, Convert.ToSingle((Convert.ToSingle(i) - GraphData_Upini) * Xfactor + Graph_Xpos - g.MeasureString(txt, vTextFont).Width/2), Convert.ToSingle(Graph_Ypos + Graph_Height + 2));
                else
                    g.DrawString(txt, vTextFont, brush, Convert.ToSingle((Convert.ToSingle(i) - GraphData_Upini) * Xfactor + Graph_Xpos - g.MeasureString(txt, vTextFont).Width / 2), Convert.ToSingle(Graph_Ypos + Graph_Height + 2));
            }


            g.DrawLine(pencil, Graph_Xpos, Graph_Ypos, Graph_Xpos, Graph_Ypos + Graph_Height);
            float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);
            div = (GraphData_Vpend - GraphData_Vpini) / 7;
            decs = CountDecimals(div);
            if (decs > 3) { decs = 3; }

            // Y labels are right-aligned against the axis and centred vertically on their value by
            // half a text height.
            for (float i = GraphData_Vpini; i <= GraphData_Vpend + 0.0001; i += div)
            {
                string txt = Math.Round(i, decs).ToString();
                if (i == GraphData_Vpini)
                    g.DrawString(txt, vTextFont, brush, Convert.ToSingle(Graph_Xpos - g.MeasureString(txt, vTextFont).Width - 3), Convert.ToSingle(Graph_Ypos + Graph_Height - (i - GraphData_Vpini) * Yfactor - txtHeight / 2));
                else
                    g.DrawString(txt, vTextFont, brush, Convert.ToSingle(Graph_Xpos - g.MeasureString(txt, vTextFont).Width - 1), Convert.ToSingle(Graph_Ypos + Graph_Height - (i - GraphData_Vpini) * Yfactor - txtHeight / 2));
            }
            pencil.Dispose();
            brush.Dispose();
        }

        /// <summary>
        /// Draws dotted lines every 0.1 of the fixed 0..0.7 range, spread over the plot rectangle.
        /// That gives 8 vertical and 8 horizontal lines, placed without reference to the zoom
        /// window.
        /// </summary>
        private void Plot_Grid(ref Graphics g)
        {
            Pen pencil = new Pen(Color.FromArgb(120, vGridColor.R, vGridColor.G, vGridColor.B), 1);
            float[] values = { 1f, 1f };
            pencil.DashPattern = values;

            Brush brush = new SolidBrush(vForeColor);

            float Xfactor = Graph_Width / 0.7f;
            for (float i = 0; i <= 0.7001f; i += 0.1f)
            {
                float r = Graph_Xpos + i * Xfactor;
                g.DrawLine(pencil, r, Graph_Ypos, r, Graph_Ypos + Graph_Height);
            }

            float Yfactor = Graph_Height / 0.7f;
            for (float i = 0; i <= 0.7001f; i += 0.1f)
            {
                float r = Graph_Ypos + i * Yfactor;
                g.DrawLine(pencil, Graph_Xpos, r, Graph_Xpos + Graph_Width, r);
            }

            brush.Dispose();
            pencil.Dispose();
        }

        /// <summary>
        /// Outlines the chart by joining consecutive table points, then closes from the last point
        /// back to the first, which draws the straight edge with slope dSlope.
        /// </summary>
        private void Plot_ChartEdges(ref Graphics g)
        {
            Pen pencil = new Pen(Color.FromArgb(this.Enabled ? 130 : 60, vForeColor.R, vForeColor.G, vForeColor.B), 1);
            float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
            float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);
            for (int i = 0; i < upDiag.Length - 1; i++)
            {
                g.DrawLine(pencil, Graph_Xpos + (upDiag[i] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (vpDiag[i] - GraphData_Vpini) * Yfactor, Graph_Xpos + (upDiag[i + 1] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (vpDiag[i + 1] - GraphData_Vpini) * Yfactor);
            }
            g.DrawLine(pencil, Graph_Xpos + (upDiag[upDiag.Length - 1] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (vpDiag[vpDiag.Length - 1] - GraphData_Vpini) * Yfactor, Graph_Xpos + (upDiag[0] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (vpDiag[0] - GraphData_Vpini) * Yfactor);

            pencil.Dispose();
        }

        /// <summary>
        /// Draws each enabled polygon as connected segments. The closing segment back to the first
        /// point is added only when the last point differs from the first, so an already-closed
        /// input is not drawn twice.
        /// </summary>
        private void Plot_Vectors(ref Graphics g)
        {
            if (Vectors.Count() > 0)
            {
                Pen pencil = new Pen(Color.FromArgb(130, vForeColor.R, vForeColor.G, vForeColor.B), 1);
                float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
                float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);
                for (int x = 0; x < Vectors.Count(); x++)
                {
                    if (Vectors[x].Enabled)
                    {
                        int i;
                        for (i = 0; i < Vectors[x].Coordinates.Length - 1; i++)
                        {
                            g.DrawLine(pencil, Graph_Xpos + (Vectors[x].Coordinates[i].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Vectors[x].Coordinates[i].vp - GraphData_Vpini) * Yfactor, Graph_Xpos + (Vectors[x].Coordinates[i + 1].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Vectors[x].Coordinates[i + 1].vp - GraphData_Vpini) * Yfactor);
                        }
                        if (Vectors[x].Coordinates[i].up != Vectors[x].Coordinates[0].up || Vectors[x].Coordinates[i].vp != Vectors[x].Coordinates[0].vp)
                        {
                            g.DrawLine(pencil, Graph_Xpos + (Vectors[x].Coordinates[i].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Vectors[x].Coordinates[i].vp - GraphData_Vpini) * Yfactor, Graph_Xpos + (Vectors[x].Coordinates[0].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Vectors[x].Coordinates[0].vp - GraphData_Vpini) * Yfactor);
                        }
                    }
                }
                pencil.Dispose();
            }
        }

        /// <summary>
        /// Draws the closed white triangle with anti-aliasing, then restores default smoothing
        /// because the same Graphics draws the later overlays.
        /// </summary>
        private void Plot_Gamut(ref Graphics g)
        {
            if (vGamutEnabled)
            {
                Pen pencil = new Pen(Color.White, 1);

                float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
                float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                int i;
                for (i = 0; i < Gamut_Coordinates.Length - 1; i++)
                {
                    g.DrawLine(pencil, Graph_Xpos + (Gamut_Coordinates[i].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Gamut_Coordinates[i].vp - GraphData_Vpini) * Yfactor, Graph_Xpos + (Gamut_Coordinates[i + 1].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Gamut_Coordinates[i + 1].vp - GraphData_Vpini) * Yfactor);
                }
                g.DrawLine(pencil, Graph_Xpos + (Gamut_Coordinates[i].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Gamut_Coordinates[i].vp - GraphData_Vpini) * Yfactor, Graph_Xpos + (Gamut_Coordinates[0].up - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (Gamut_Coordinates[0].vp - GraphData_Vpini) * Yfactor);
                g.SmoothingMode = SmoothingMode.Default;
                pencil.Dispose();
            }
        }

        /// <summary>
        /// Draws the Planckian locus as a polyline in the locus colour and adds a perpendicular
        /// tick with a label at each temperature in PlanckianLocusCCTmarkers. The points are
        /// computed on first use and cached.
        /// </summary>
        private void Plot_PlanckianLocus(ref Graphics g)
        {
            int alpha = this.Enabled ? 255 : 110;
            Pen pencil = new Pen(Color.FromArgb(alpha, (vPlanckianLocusColor)), 1);
            Brush brush = new SolidBrush(Color.FromArgb(alpha, (vPlanckianLocusColor)));
            Font f = new Font("Arial", 6, FontStyle.Regular);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            //If this is the first time, calculate the Planckian Locus stuff
            if (PlanckianLocusUp == null)
            {
                // 131 points: 2000 to 15000 K in steps of 100 gives 13000/100 + 1 entries.
                PlanckianLocusUp = new float[131];
                PlanckianLocusVp = new float[131];
                PlanckianLocusCCT = new int[131];
                int i = 0;
                for (double x = 2000.0; x <= 15000.0; x += 100)
                {
                    double x2 = Math.Pow(x, 2);
                    // Rational polynomials in temperature x give u and v, and v is then stored
                    // times 1.5. At x = 2000 the u numerator is 0.860117757 + 0.308236508 +
                    // 0.514564848 ≈ 1.68292 and the denominator 1 + 1.68484047 + 2.83258065 ≈
                    // 5.51742, so u ≈ 0.3050.
                    double up = (0.860117757 + x * 0.000154118254 + x2 * 1.28641212E-07) / (1 + x * 0.000842420235 + x2 * 7.08145163E-07);
                    double vp = (0.317398726 + x * 4.22806245E-05 + x2 * 4.20481691E-08) / (1 - x * 2.89741816E-05 + x2 * 1.61456053E-07);
                    PlanckianLocusUp[i] = Convert.ToSingle(up);
                    PlanckianLocusVp[i] = Convert.ToSingle(vp * 3.0 / 2);
                    PlanckianLocusCCT[i] = Convert.ToInt32(x);
                    i++;
                }
            }

            float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
            float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);
            int y = 0;

            // A segment is drawn when each axis has at least one of its endpoints strictly inside
            // the window. The last point runs the same test with its predecessor, so its tick can
            // still be placed.
            for (int i = 0; i < PlanckianLocusUp.Length; i++)
            {
                //Draw lines connecting points
                bool flagx = false;
                bool flagy = false;
                if (i < PlanckianLocusUp.Length - 1)
                {
                    if (
                        (
                            PlanckianLocusUp[i] > GraphData_Upini && PlanckianLocusUp[i] < GraphData_Upend) ||
                             (PlanckianLocusUp[i + 1] > GraphData_Upini && PlanckianLocusUp[i + 1] < GraphData_Upend)
                         )
                    { flagx = true; }

                    if (
                        (
                            PlanckianLocusVp[i] > GraphData_Vpini && PlanckianLocusVp[i] < GraphData_Vpend) ||
                            (PlanckianLocusVp[i + 1] > GraphData_Vpini && PlanckianLocusVp[i + 1] < GraphData_Vpend)
                        )
                    { flagy = true; }

                    if (flagx && flagy)
                        g.DrawLine(pencil, Graph_Xpos + (PlanckianLocusUp[i] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (PlanckianLocusVp[i] - GraphData_Vpini) * Yfactor, Graph_Xpos + (PlanckianLocusUp[i + 1] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (PlanckianLocusVp[i + 1] - GraphData_Vpini) * Yfactor);

                }
                else
                {
                    if (
                        (
                            PlanckianLocusUp[i] > GraphData_Upini && PlanckianLocusUp[i] < GraphData_Upend) ||
                             (PlanckianLocusUp[i - 1] > GraphData_Upini && PlanckianLocusUp[i - 1] < GraphData_Upend)
                         )
                    { flagx = true; }

                    if (
                        (
                            PlanckianLocusVp[i] > GraphData_Vpini && PlanckianLocusVp[i] < GraphData_Vpend) ||
                            (PlanckianLocusVp[i - 1] > GraphData_Vpini && PlanckianLocusVp[i - 1] < GraphData_Vpend)
                        )
                    { flagy = true; }
                }

                // y counts marker temperatures already reached. Since both lists ascend,
                // PlanckianLocusCCTmarkers[y] is the temperature at point i. y advances even when
                // the tick is off-screen, which keeps that pairing.
                if (y < PlanckianLocusCCTmarkers.Length && Array.IndexOf(PlanckianLocusCCTmarkers, PlanckianLocusCCT[i]) != -1)
                {
                    if (flagx && flagy)
                    {
                        //Draw CCT values
                        float x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                        if (i < PlanckianLocusUp.Length - 1)
                        {
                            // The tick is perpendicular to the locus at point i, built from the
                            // following segment. The last point uses the preceding segment and
                            // centres the tick on its own end.
                            DrawPerpendicularCIE1960(PlanckianLocusUp[i], PlanckianLocusVp[i], PlanckianLocusUp[i + 1], PlanckianLocusVp[i + 1], ref x1, ref y1, ref x2, ref y2, false);
                        }
                        else
                        {
                            DrawPerpendicularCIE1960(PlanckianLocusUp[i - 1], PlanckianLocusVp[i - 1], PlanckianLocusUp[i], PlanckianLocusVp[i], ref x1, ref y1, ref x2, ref y2, true);
                        }

                        g.DrawLine(pencil, Graph_Xpos + (x1 - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (y1 - GraphData_Vpini) * Yfactor, Graph_Xpos + (x2 - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (y2 - GraphData_Vpini) * Yfactor);

                        // The 2000 K label starts just right of the tick end; the others end at
                        // it, measured by their text width.
                        if (PlanckianLocusCCTmarkers[y] == 2000)
                            g.DrawString(PlanckianLocusCCTmarkers[y].ToString(), f, brush, Graph_Xpos + (x1 - GraphData_Upini) * Xfactor + 2, Graph_Ypos + Graph_Height - (y1 - GraphData_Vpini) * Yfactor - txtHeight/2);
                        else
                        {
                            int szwidth = (int)(g.MeasureString(PlanckianLocusCCTmarkers[y].ToString(), f).Width);
                            g.DrawString(PlanckianLocusCCTmarkers[y].ToString(), f, brush, Graph_Xpos + (x1 - GraphData_Upini) * Xfactor - szwidth+1, Graph_Ypos + Graph_Height - (y1 - GraphData_Vpini) * Yfactor - txtHeight/2);
                        }
                        
                    }
                    y++;
                }
            }
            g.SmoothingMode = SmoothingMode.Default;

            pencil.Dispose();
            brush.Dispose();
            f.Dispose();
        }

        /// <summary>
        /// Paints the four margins around the plot rectangle in BackColor, hiding pixels drawn
        /// outside the window. The right and bottom strips start one pixel past the plot edge.
        /// </summary>
        private void DrawClearDiagramOutbounds(ref Graphics g)
        {
            Brush brush = new SolidBrush(BackColor);

            //Limpa cima
            g.FillRectangle(brush, 0, 0, this.ClientRectangle.Width, Graph_Ypos);

            //Limpa esquerda
            g.FillRectangle(brush, 0, 0, Graph_Xpos, this.ClientRectangle.Height);

            //Limpa direita
            g.FillRectangle(brush, Graph_Xpos + Graph_Width + 1, Graph_Ypos, this.ClientRectangle.Width - Graph_Width - Graph_Xpos, this.ClientRectangle.Height);

            //Limpa baixo
            g.FillRectangle(brush, 0, Graph_Ypos + Graph_Height + 1, this.ClientRectangle.Width, this.ClientRectangle.Height - Graph_Ypos - Graph_Height);

            brush.Dispose();
        }

        //This formula works on CIE 1960 -> we need to multiply Vp by 1.5 when calculating the orientation
        //and divide by 1.5 the final result
        private void DrawPerpendicularCIE1960(float up1, float vp1, float up2, float vp2, ref float rup1, ref float rvp1, ref float rup2, ref float rvp2, bool RespectTovp2 = false)
        {
            // Builds a tick 0.1 long, centred on one end of the segment and perpendicular to it in
            // a scaled space: v' values are multiplied by 1.5 first, and the resulting v values by
            // 2/3. angle = π/2 - atan(Δy / -Δx) is the segment direction turned by 90°, and the
            // two ends lie 0.05 away along angle and along angle - π.
            float ix = up1;
            float dx = up2;
            float iy = vp1 * 3.0f / 2.0f;
            float dy = vp2 * 3.0f / 2.0f;
            double angle = Math.PI / 2 - Math.Atan((dy - iy) / (ix - dx));

            float X2, Y2, X3, Y3;
            if (RespectTovp2)
            {
                X2 = Convert.ToSingle(0.05f * Math.Cos(angle) + dx);
                Y2 = Convert.ToSingle(0.05f * Math.Sin(angle) + dy);
                X3 = Convert.ToSingle(0.05f * Math.Cos(angle - Math.PI) + dx);
                Y3 = Convert.ToSingle(0.05f * Math.Sin(angle - Math.PI) + dy);
            }
            else
            {
                X2 = Convert.ToSingle(0.05f * Math.Cos(angle) + ix);
                Y2 = Convert.ToSingle(0.05f * Math.Sin(angle) + iy);
                X3 = Convert.ToSingle(0.05f * Math.Cos(angle - Math.PI) + ix);
                Y3 = Convert.ToSingle(0.05f * Math.Sin(angle - Math.PI) + iy);
            }

            rup1 = X2;
            rvp1 = Y2 * 2f / 3f;
            rup2 = X3;
            rvp2 = Y3 * 2f / 3f;
        }

        /// <summary>
        /// Marks the locus every 5 table entries (5 nm) from entry 80 (460 nm) to 280 (660 nm).
        /// Ticks alternate between a longer one with a label and a shorter unlabelled one. Each
        /// tick runs from the locus point outward along its angle to a point a little beyond the
        /// locus radius.
        /// </summary>
        private void Plot_Wavelengths(ref Graphics g)
        {
            int alpha = this.Enabled ? 180 : 100;
            Pen pencil = new Pen(Color.FromArgb(alpha, (vForeColor)), 1);
            Brush brush = new SolidBrush(Color.FromArgb(alpha, (int)(vForeColor.R * 0.5), (int)(vForeColor.G * 0.5), vForeColor.B));
            Font f = new Font("Arial", 6, FontStyle.Regular);
            bool pb = true;

            float Xfactor = Graph_Width / (GraphData_Upend - GraphData_Upini);
            float Yfactor = Graph_Height / (GraphData_Vpend - GraphData_Vpini);

            for (int i = 80; i <= 280; i += 5)
            {
                // For one of the listed wavelengths the index jumps 10 entries further, so the
                // tick lands 10 nm later and the loop continues from there.
                if (
                    wlDiag[i] == (float)430 ||
                    wlDiag[i] == (float)440 ||
                    wlDiag[i] == (float)650 ||
                    wlDiag[i] == (float)660 ||
                    wlDiag[i] == (float)670)
                {
                    i = i + 10;
                }
                // The table angle is turned back into a plain polar angle from the centre: ±π
                // right of it and +π left of it, so cos and sin point from the centre toward the
                // locus point.
                float angle = aDiag[i];

                if (upDiag[i] > (0.21052632f))
                {
                    if (vpDiag[i] < (0.47368422f))
                        angle += Convert.ToSingle(Math.PI);
                    if (vpDiag[i] >= (0.47368422f))
                        angle -= Convert.ToSingle(Math.PI);
                }
                else
                {
                    angle += Convert.ToSingle(Math.PI);
                }

                float MoveLeft;
                float MoveUp;

                if (pb)
                {
                    // Tick end: the locus radius plus a small margin along the polar angle, added
                    // to the centre and mapped to pixels; labelled ticks get the longer margin.
                    MoveLeft = Graph_Xpos + ((rDiag[i] + 0.016f) * Convert.ToSingle(Math.Cos(angle)) + 0.21052632f - GraphData_Upini) * Xfactor;
                    MoveUp = Graph_Ypos + Graph_Height - ((rDiag[i] + 0.015f) * Convert.ToSingle(Math.Sin(angle)) + 0.47368422f - GraphData_Vpini) * Yfactor;
                }
                else
                {
                    MoveLeft = Graph_Xpos + ((rDiag[i] + 0.010f) * Convert.ToSingle(Math.Cos(angle)) + 0.21052632f - GraphData_Upini) * Xfactor;
                    MoveUp = Graph_Ypos + Graph_Height - ((rDiag[i] + 0.012f) * Convert.ToSingle(Math.Sin(angle)) + 0.47368422f - GraphData_Vpini) * Yfactor;
                }

                g.DrawLine(pencil, Graph_Xpos + (upDiag[i] - GraphData_Upini) * Xfactor, Graph_Ypos + Graph_Height - (vpDiag[i] - GraphData_Vpini) * Yfactor, MoveLeft, MoveUp);
                if (pb)
                {
                    // Labels up to 520 nm are placed left of the tick end, moved 3 px right if
                    // they would reach the axis. Longer wavelengths are drawn rotated 45° upward
                    // at the tick end, and the transform is reset before the next tick.
                    if (wlDiag[i] <= 520)
                    {
                        float mvLeft = MoveLeft - g.MeasureString(wlDiag[i].ToString(), vTextFont).Width + 4;
                        if (mvLeft <= Graph_Xpos) { mvLeft += 3; }

                        g.DrawString(wlDiag[i].ToString(), f, brush, Convert.ToSingle(mvLeft), MoveUp - 5);
                    }
                    else
                    {
                        g.TranslateTransform(MoveLeft, MoveUp - 5);
                        g.RotateTransform(-45);
                        g.DrawString(wlDiag[i].ToString(), f, brush, 0, 0);
                        g.ResetTransform();
                    }

                }
                pb = !pb;
            }
            pencil.Dispose();
            brush.Dispose();
            f.Dispose();
        }

        /// <summary>
        /// Draws a 5x5 light grey square around each enabled marker, centred on its 4x4 label
        /// (label at mapped pixel - 2, square at mapped pixel - 3). It draws on the screen
        /// Graphics, not on the cached bitmaps, so it runs on every paint; markers whose label is
        /// not among the children are skipped.
        /// </summary>
        private void Plot_MarkerShadows(ref Graphics g)
        {
            if (Markers_Count == 0) { return; }

            if (this.Controls.Count == 0) { return; }
            //With pencil
            Pen pencil = new Pen(Color.FromArgb(200, 200, 200));

            for (int i = 0; i < Markers_Count; i++)
            {
                //Find control
                for (int x = 0; x < this.Controls.Count; x++)
                {
                    if (Markers[i].Name == this.Controls[x].Name)
                    {
                        if (Markers_Pos[i].Enabled == false) { break; }
                        //Marker on diagram
                        int posx = Convert.ToInt32(Graph_Xpos + (Markers_Pos[i].x - GraphData_Upini) * (Graph_Width / (GraphData_Upend - GraphData_Upini)) - 2);
                        int posy = Convert.ToInt32(Graph_Ypos + Graph_Height - ((Markers_Pos[i].y - GraphData_Vpini) * Graph_Height / (GraphData_Vpend - GraphData_Vpini)) - 2);

                        g.DrawRectangle(pencil, posx - 1, posy - 1, 5, 5);
                        break;
                    }
                }
            }
            pencil.Dispose();
        }
        #endregion

        #region "Markers functions"

        /// <summary>
        /// Appends one marker: both arrays grow by one, a 4x4 Label is placed at the mapped pixel
        /// minus 2, hooked to the marker mouse handlers and added as a child. Color.Transparent
        /// gets a single-line border instead of a fill. The label is visible only when enabled and
        /// inside the current window. Markers_Count grows last, and any exception is swallowed.
        /// </summary>
        private void AddNewMarker(float x, float y, string Name, bool Enabled, Color MarkerColor)
        {
            try
            {
                Array.Resize(ref Markers, Markers_Count + 1);
                Array.Resize(ref Markers_Pos, Markers_Count + 1);
                Markers[Markers_Count] = new Label();
                Markers[Markers_Count].Name = "Marker" + Markers_Count.ToString();
                Markers[Markers_Count].Location = new Point(Convert.ToInt32(Graph_Xpos + (x - GraphData_Upini) * (Graph_Width / (GraphData_Upend - GraphData_Upini)) - 2), Convert.ToInt32(Graph_Ypos + Graph_Height - ((y - GraphData_Vpini) * Graph_Height / (GraphData_Vpend - GraphData_Vpini)) - 2));
                Markers[Markers_Count].BorderStyle = MarkerColor ==  Color.Transparent ? BorderStyle.FixedSingle : BorderStyle.None;
                Markers[Markers_Count].BackColor = MarkerColor;
                Markers[Markers_Count].Text = "";
                Markers[Markers_Count].AutoSize = false;
                Markers[Markers_Count].Size = new Size(4, 4);
                Markers[Markers_Count].MouseDown += new MouseEventHandler(Marker_MouseDown);
                Markers[Markers_Count].MouseEnter += new EventHandler(Marker_MouseEnter);
                Markers[Markers_Count].MouseLeave += new EventHandler(Marker_MouseLeave);

                if (x >= GraphData_Upini && x <= GraphData_Upend && y >= GraphData_Vpini && y <= GraphData_Vpend)
                {
                    Markers[Markers_Count].Visible = Enabled;
                }
                else
                {
                    Markers[Markers_Count].Visible = false;
                }

                this.Controls.Add(Markers[Markers_Count]);
                //Update vars
                Markers_Pos[Markers_Count].x = x;
                Markers_Pos[Markers_Count].y = y;
                Markers_Pos[Markers_Count].Enabled = Enabled;
                Markers_Pos[Markers_Count].Name = Name;
                Markers_Count = Markers_Count + 1;
            }
            catch
            {
                //no markers were added -> all right
            }
        }

        /// <summary>
        /// The overloads without an index pass Markers_Count, which takes the append branch.
        /// </summary>
        public void AddMarker(float up, float vp, bool Enabled)
        {
            AddMarker(up, vp, "", Enabled, Markers_Count);
        }
        public void AddMarker(float up, float vp, bool Enabled, Color MarkerColor)
        {
            AddMarker(up, vp, "", Enabled, Markers_Count, MarkerColor);
        }
        public void AddMarker(float up, float vp, string Name, bool Enabled)
        {
            AddMarker(up, vp, Name, Enabled, Markers_Count);
        }

        public void AddMarker(float up, float vp, string Name, bool Enabled, Color MarkerColor)
        {
            AddMarker(up, vp, Name, Enabled, Markers_Count, MarkerColor);
        }

        /// <summary>
        /// A value above 0.7 or a negative index makes the call return silently. With
        /// vLimitCoordinates, a point outside the chart is first moved onto its boundary, except
        /// for (0,0).
        /// </summary>
        public void AddMarker(float up, float vp, string Name, bool Enabled, int Index, Color MarkerColor)
        {
            if (up > 0.7) { return; }
            if (vp > 0.7) { return; }

            if (Index < 0) { return; } //Wrong index parameter


            if (vLimitCoordinates)
            {
                //Verify if coordinates are between boundaries, if not set them to ends of boundaries
                if (up != 0 || vp != 0) //0,0 is an accepted value (for marker showing outside the diagram - reset pretend)
                {
                    if (!IsCoorOnDiagram(up, vp))
                    {
                        GetCoorOnDiagram(ref up, ref vp);
                    }
                }
            }

            //Different implementation when inserting before existing markers
            if (Index < Markers_Count)
            {
                //Force appending a new marker
                AddNewMarker(up, vp, Name, Enabled, MarkerColor);
                // Insertion: the marker is appended, then entries from Index upward are shifted
                // one place right and the new one is stored at Index. E.g. with 3 existing markers
                // and Index 1, entries 2 and 1 move to 3 and 2, and the new marker lands at 1.
                // Names are then rewritten so each label's name matches its new index.
                Label NewMarker = Markers[Markers_Count - 1];
                sMarker NewMarker_Pos = Markers_Pos[Markers_Count - 1];
                //Shift the following markers

                for (int i = Markers_Count - 1; i > Index; i -= 1)
                {
                    Markers[i] = Markers[i - 1];
                    Markers_Pos[i] = Markers_Pos[i - 1];
                }
                Markers[Index] = NewMarker;
                Markers_Pos[Index] = NewMarker_Pos;

                //Label names follow the indices
                for (int i = 0; i < Markers_Count; i++)
                    Markers[i].Name = "Marker" + i.ToString();
            }
            else //Append as last marker
            {
                // Append branch; Invalidate redraws the shadow square for the new marker.
                AddNewMarker(up, vp, Name, Enabled, MarkerColor);
                this.Invalidate();
            }
        }

        public void AddMarker(float up, float vp, string Name, bool Enabled, int Index)
        {
            AddMarker(up, vp, Name, Enabled, Index, Color.Transparent);
        }

        /// <summary>
        /// Same measurement flow as the chart's MouseDown, because a click on a marker label goes
        /// to the label, not to the chart. A click with ControlKeyPressed set starts the
        /// measurement at the marker's centre.
        /// </summary>
        private void Marker_MouseDown(object sender, MouseEventArgs e)
        {
            if (Measure_Running)
            {
                PointF p1 = CartesianPoint2CIEPoint(Measure_P1);
                PointF p2 = CartesianPoint2CIEPoint(Measure_P2);
                MessageBox.Show(this, "P1: " + p1.X.ToString("0.0000") + ", " + p1.Y.ToString("0.0000") + Environment.NewLine +
                    "P2: " + p2.X.ToString("0.0000") + ", " + p2.Y.ToString("0.0000") + Environment.NewLine + Environment.NewLine +
                    "Disatances: " + Environment.NewLine + Measure_GetDistanceInfo(), "Distance between points",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                Measure_Stop();
                this.Invalidate(); //Clears the temporary line
                return;
            }
            if (fControlKey)
            {
                if (Measure_Running == false)
                {
                    Label l = sender as Label;
                    Measure_Start(new Point(l.Left + l.Width / 2, l.Top + l.Height / 2));
                }
            }
        }

        /// <summary>
        /// Shows the marker's stored values in the coordinates label. During a measurement it also
        /// snaps the end point to the marker centre.
        /// </summary>
        private void Marker_MouseEnter(object sender, EventArgs e)
        {
            Label l = sender as Label;
            ShowCoordinatesBox(ref l);
            if (Measure_Running)
            {
                Measure_P2 = new Point(l.Left + l.Width / 2, l.Top + l.Height / 2);
                this.Invalidate();
            }
        }

        private void Marker_MouseLeave(object sender, EventArgs e)
        {
            HideCoordinatesBox();
        }

        /// <summary>
        /// These overloads take the fields not given from Markers_Pos[Index] and pass them on
        /// unchanged.
        /// </summary>
        public void EditMarker(int Index, float up, float vp)
        {
            EditMarker(Index, up, vp, Markers_Pos[Index].Name, Markers_Pos[Index].Enabled);

        }
        public void EditMarker(int Index, float up, float vp, string Name)
        {
            EditMarker(Index, up, vp, Name, Markers_Pos[Index].Enabled);
        }

        public void EditMarker(int Index, bool Enabled)
        {
            EditMarker(Index, Markers_Pos[Index].x, Markers_Pos[Index].y, Markers_Pos[Index].Name, Enabled);
        }

        public void EditMarker(int Index, string Name)
        {
            EditMarker(Index, Markers_Pos[Index].x, Markers_Pos[Index].y, Name, Markers_Pos[Index].Enabled);
        }

        /// <summary>
        /// Applies the same 0.7 limit and boundary clamping as AddMarker. It then stores the
        /// values, sets visibility from Enabled and the window, and re-places the labels.
        /// Out-of-range indices, and a control with no children, return without change.
        /// </summary>
        public void EditMarker(int Index, float up, float vp, string Name, bool Enabled)
        {
            if (up > 0.7) { return; }
            if (vp > 0.7) { return; }

            if (Index < 0) { return; } //Wrong index parameter (negative)
            if (Index >= Markers_Count) { return; } //Wrong index parameter (doesn't exist)
            if (this.Controls.Count == 0) { return; }

            try
            {
                if (vLimitCoordinates)
                {
                    //Verify if coordinates are between boundaries, if not set them to ends of boundaries
                    if (up != 0 || vp != 0) //0,0 is an accepted value (for marker showing outside the diagram - reset pretend)
                    {
                        if (!IsCoorOnDiagram(up, vp))
                        {
                            GetCoorOnDiagram(ref up, ref vp);
                        }
                    }
                }

                //We need to update the point
                Markers_Pos[Index].x = up;
                Markers_Pos[Index].y = vp;
                Markers_Pos[Index].Enabled = Enabled;
                Markers_Pos[Index].Name = Name;

                if (up >= GraphData_Upini && up <= GraphData_Upend && vp >= GraphData_Vpini && vp <= GraphData_Vpend)
                {
                    Markers[Index].Visible = Enabled;
                }
                else
                {
                    Markers[Index].Visible = false;
                }

                this.Invalidate();
                RepositionMarkers();
            }
            catch
            {
                //Maybe we were calling marker[i] for a marker that doesn't exists...skip any call
            }
        }

        /// <summary>
        /// Reset markers positions (when diagram scale is changed)
        /// </summary>
        public void RepositionMarkers()
        {
            // For each marker, finds its child label by name and moves it to the mapped pixel
            // minus 2, or hides it when disabled or outside the window. With Graph_Xpos 21,
            // Graph_Width 370 and the full window, u' 0.35 gives 21 + 0.35 * 370 / 0.7 - 2 = 204.
            if (Markers_Count == 0) { return; }

            if (this.Controls.Count == 0) { return; }

            for (var i = 0; i < Markers_Count; i++)
            {
                //We need to find the marker control in order to change in
                for (int x = 0; x < this.Controls.Count; x++)
                {
                    if (Markers[i].Name == this.Controls[x].Name)
                    {

                        //Set the position if marker is visible (between boundaries)
                        if (Markers_Pos[i].Enabled)
                        {
                            if (Markers_Pos[i].x >= GraphData_Upini && Markers_Pos[i].x <= GraphData_Upend && Markers_Pos[i].y >= GraphData_Vpini && Markers_Pos[i].y <= GraphData_Vpend)
                            {
                                int posx = Convert.ToInt32(Graph_Xpos + (Markers_Pos[i].x - GraphData_Upini) * (Graph_Width / (GraphData_Upend - GraphData_Upini)) - 2);
                                int posy = Convert.ToInt32(Graph_Ypos + Graph_Height - ((Markers_Pos[i].y - GraphData_Vpini) * Graph_Height / (GraphData_Vpend - GraphData_Vpini)) - 2);
                                this.Controls[x].Location = new Point(posx, posy);
                                this.Controls[x].Visible = true;
                            }
                            else
                            {
                                this.Controls[x].Visible = false;
                            }
                        }
                        else
                        {
                            this.Controls[x].Visible = false;
                        }
                        break;
                    }
                }
            }
        }

        public void DeleteMarker(int Index)
        {
            DeleteMarker(Index, true);
        }

        /// <summary>
        /// Finds the child label of marker Index, shifts later entries one place down in both
        /// arrays, removes the control and shrinks the arrays, then renames the remaining labels to
        /// their new indices. The control's position in Controls is found before the shift, so
        /// RemoveAt removes the right one.
        /// </summary>
        private void DeleteMarker(int Index, bool Redraw)
        {
            if (Markers_Count == 0) { return; }

            if (Index >= Markers_Count) { return; } //Wrong index parameter (doesn't exist)

            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (this.Controls[i].Name == Markers[Index].Name)
                {
                    //Move through all markers
                    if (Markers_Count > 1 && Index != Markers_Count - 1)
                    {
                        for (int x = Index; x < Markers_Count - 1; x++)
                        {
                            Markers[x] = Markers[x + 1];
                            Markers_Pos[x] = Markers_Pos[x + 1];
                        }
                    }
                    //Delete control
                    this.Controls.RemoveAt(i);
                    //Delete from vars
                    Array.Resize(ref Markers, Markers_Count - 1);
                    Array.Resize(ref Markers_Pos, Markers_Count - 1);
                    Markers_Count -= 1;

                    //Label names follow the indices
                    for (int x = 0; x < Markers_Count; x++)
                        Markers[x].Name = "Marker" + x.ToString();

                    if (Redraw) { this.Invalidate(); }
                    RepositionMarkers();
                    return;
                }
            }
        }

        /// <summary>
        /// Deletes all user-created markers
        /// </summary>
        public void ClearMarkers()
        {
            // Deletes from the last index down, so each call removes the tail and nothing has to
            // shift; no invalidate is requested per marker.
            if (Markers_Count == 0) { return; }

            for (int i = Markers_Count - 1; i >= 0; i--)
            {
                DeleteMarker(i, false);
            }
        }
        /// <summary>
        /// Get the marker position
        /// </summary>
        /// <param name="Index">The index of the marker (default 0)</param>
        /// <returns></returns>
        public sMarker GetMarker(int Index = 0)
        {
            // Indices past the end give a zeroed marker with an empty name instead of an
            // exception.
            sMarker tmpMarker;
            if (Index <= Markers_Count - 1)
            {
                tmpMarker = Markers_Pos[Index];
            }
            else
            {
                tmpMarker.x = 0;
                tmpMarker.y = 0;
                tmpMarker.Enabled = false;
                tmpMarker.Name = "";
            }
            return tmpMarker;
        }

        /// <summary>
        /// Get the marker's wavelength value
        /// </summary>
        /// <param name="Index">The index of the marker (default 0)</param>
        /// <returns></returns>
        public float GetMarkerWavelength(int Index = 0)
        {
            // Returns 0 for an index past the end and for markers in the wedge that has no
            // wavelength; otherwise the value interpolated by GetWavelength.
            if (Index <= Markers_Count - 1)
            {
                return GetWavelength(Markers_Pos[Index].x, Markers_Pos[Index].y);
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Converts u'v' to x,y with x = 9u'/(6u' - 16v' + 12) and y = 4v'/(same), forms X/Y and
        /// Z/Y for Y = 1, and applies the matrix. Traced at (0.21052632, 0.47368422): the
        /// denominator is about 5.684 and x = y ≈ 1/3. So X/Y = Z/Y = 1, the result is the row sums
        /// 1.1317, 0.9483, 0.9105, and NormalizeRGB turns them into about (255, 213, 205).
        /// </summary>
        private sRGB uvpToRGB(double up, double vp)
        {
            //This functions assumes no illuminance value is given.
            //Therefore, Y value will be always 1 (default).


            double denominator = (6 * up - 16 * vp + 12);
            double xx = (9 * up) / denominator;
            double yy = (4 * vp) / denominator;

            double yyx = xx / yy;

            double yyz = (1 - xx - yy) / yy;

            sRGB rgbColor;

            rgbColor.Red = Convert.ToSingle(m11 * yyx + m12 + m13 * yyz);
            rgbColor.Green = Convert.ToSingle(m21 * yyx + m22 + m23 * yyz);
            rgbColor.Blue = Convert.ToSingle(m31 * yyx + m32 + m33 * yyz);

            return rgbColor;
        }

        /// <summary>
        /// Scales all three channels by one factor so the largest becomes 255, then floors each;
        /// e.g. (0.5, 0.25, 0.125) becomes about (255, 127, 63). Negative values must already be
        /// clamped by the caller.
        /// </summary>
        private void NormalizeRGB(ref float Red, ref float Green, ref float Blue)
        {
            float mValue = Math.Max(Math.Max(Red, Green), Blue) / 255;

            Red = Convert.ToSingle(Math.Floor(Red / mValue));
            Green = Convert.ToSingle(Math.Floor(Green / mValue));
            Blue = Convert.ToSingle(Math.Floor(Blue / mValue));
        }

        /// <summary>
        /// Decides whether (X, Y) lies inside the chart from its angle and distance to the centre
        /// (0.21052632, 0.47368422). The angle gets the same ±π adjustment used for aDiag, so it
        /// compares with the table directly. In the wedge beyond both table ends, a point is inside
        /// when it lies above 0.506495 or left of the straight edge. Elsewhere the radius is
        /// interpolated at the bracketing entries and compared with the point's distance.
        /// </summary>
        private bool IsCoorOnDiagram(float X, float Y)
        {
            // Example: the first table point (0.256864, 0.016477) gives atan(-0.457207 / 0.046338)
            // ≈ -1.4698; it is right of and below the centre, so π is added, giving 1.6718 =
            // aDiag[0].
            float angle = Convert.ToSingle(Math.Round(Math.Atan((Y - (float)0.47368422) / (X - (float)0.21052632)), 5));
            float r = Convert.ToSingle(Math.Sqrt(Math.Pow(X - (float)0.21052632, 2) + Math.Pow(Y - (float)0.47368422, 2)));

            if (X > (float)0.21052632)
            {
                if (Y < (float)0.47368422)
                    angle = angle + Convert.ToSingle(Math.PI);
                if (Y >= (float)0.47368422)
                    angle = angle - Convert.ToSingle(Math.PI);
            }

            if (angle >= aDiag[0] || angle <= aDiag[aDiag.Length - 1])
            {

                /*This 0.506495f value doesn't correspond to anything in particular. 
                 * It was obtained by empirical testing in Excel to eliminate calculating angles under y cyan line*/
                if (Y <= (float)0.506495)
                {
                    // u' on the straight edge at this v'; e.g. Y = 0.3 gives (0.3 - 0.016477) /
                    // 1.3370131 + 0.256864 ≈ 0.4689, so points with X below that count as inside.
                    float xValue = (Y - vpDiag[0]) / (float)dSlope + upDiag[0];


                    if (X < xValue)
                        return true;
                    else
                        return false;

                }
                else
                    return true;
            }
            else
            {
                for (int i = 0; i < aDiag.Length; i++)
                {
                    if (angle == aDiag[i])
                    {
                        if (r > rDiag[i])
                            return false;
                        else
                            return true;
                    }
                    else
                    {
                        // Bracket search over falling angles, with the boundary radius
                        // interpolated linearly between entries i and i+1; an angle a third of the
                        // way from aDiag[i] to aDiag[i+1] gives rDiag[i] + rDiagDiff[i] / 3.
                        if (angle < aDiag[i] && angle > aDiag[i + 1])
                        {
                            float rValue = (angle - aDiag[i]) / aDiagDiff[i] * rDiagDiff[i] + rDiag[i];


                            if (r > rValue)
                                return false;
                            else
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same angle computation as IsCoorOnDiagram, but returns the wavelength of the
        /// bracketing entries, interpolated and rounded to 0.1 nm. It returns 0 in the wedge the
        /// table does not cover. Only the angle is used, so every point on one ray from the centre
        /// gets the same wavelength.
        /// </summary>
        private float GetWavelength(float X, float Y)
        {
            float angle = Convert.ToSingle(Math.Round(Math.Atan((Y - (float)0.47368421) / (X - (float)0.21052632)), 5));
            if (X > (float)0.21052632)
                angle = angle + Convert.ToSingle(Y < (float)0.47368421 ? Math.PI : -Math.PI);

            if (angle >= aDiag[0] || angle <= aDiag[aDiag.Length - 1])
            {
                return 0;
            }
            else
            {
                for (int i = 0; i < aDiag.Length; i++)
                {
                    if (angle == aDiag[i])
                    {
                        return wlDiag[i];                        
                    }
                    else
                    {
                        if (angle < aDiag[i] && angle > aDiag[i + 1])
                        {
                            return Convert.ToSingle(Math.Round((angle - aDiag[i]) / aDiagDiff[i] * (wlDiag[i + 1] - wlDiag[i]) + wlDiag[i], 1));                            
                        }
                    }
                }
                return 0;
            }
            
        }

        /// <summary>
        /// Plain point pair returned by StrightLinesCrossPoint.
        /// </summary>
        public struct sXY
        {
            public float x;
            public float y;
        }

        /// <summary>
        /// Intersection of the infinite lines through (x1,y1)-(x2,y2) and (x1p,y1p)-(x2p,y2p), from
        /// their slopes: x = (y1 - m1 x1 + m2 x1p - y1p) / (m2 - m1), with y on the first line.
        /// E.g. y = x and y = -x + 2 give m1 = 1, m2 = -1 and x = -2 / -2 = 1, y = 1. Vertical or
        /// parallel lines make a slope or the divisor non-finite or zero.
        /// </summary>
        private sXY StrightLinesCrossPoint(float x1, float y1, float x2, float y2, float x1p, float y1p, float x2p, float y2p)
        {
            float m1 = (y2 - y1) / (x2 - x1);
            float m2 = (y2p - y1p) / (x2p - x1p);
            sXY p = new sXY();
            p.x = (y1 - m1 * x1 + m2 * x1p - y1p) / (m2 - m1);
            p.y = m1 * (p.x - x1) + y1;

            return p;
        }

        /// <summary>
        /// Moves an outside point onto the chart edge along its ray from the centre. In the wedge,
        /// a point below 0.506495 on the outer side of the straight edge moves to where the ray
        /// meets the line between the first and last table points. Elsewhere, a point beyond the
        /// interpolated radius moves to where the ray meets the segment between the bracketing
        /// table points, or to the table point itself on an exact angle match. Results are rounded
        /// to 4 decimals.
        /// </summary>
        private void GetCoorOnDiagram(ref float up, ref float vp)
        {
            float angle = Convert.ToSingle(Math.Round((Math.Atan((vp - 0.47368422f) / (up - 0.21052632f))), 5));
            float r = Convert.ToSingle(Math.Sqrt(Math.Pow(up - 0.21052632f, 2) + Math.Pow(vp - 0.47368422f, 2)));

            if (up > 0.21052632f)
            {
                if (vp < 0.47368422f)
                {
                    angle = angle + Convert.ToSingle(Math.PI);
                }
                if (vp >= 0.47368422f)
                {
                    angle = angle - Convert.ToSingle(Math.PI);
                }
            }

            if (angle >= aDiag[0] || angle <= aDiag[aDiag.Length - 1])
            {
                //If angle is lower, but u is higher, than green part -> don't restrict
                //We'll restrict the x coordinate
                if (vp <= 0.506495f)
                {
                    // The same straight edge as in IsCoorOnDiagram, written as v' from u'; the
                    // point is outside when its v' is below the edge.
                    float xValue = (float)dSlope * (up - upDiag[0]) + vpDiag[0];
                    
                    if (vp < xValue)
                    {
                        sXY p = StrightLinesCrossPoint(upDiag[0], vpDiag[0],
                            upDiag[upDiag.Length - 1], vpDiag[vpDiag.Length - 1],
                            0.21052632f, 0.47368422f,
                            up, vp);
                        up = Convert.ToSingle(Math.Round(p.x,4));
                        vp = Convert.ToSingle(Math.Round(p.y,4));
                    }
                }

            }
            else
            {
                for (int i = 0; i < aDiag.Length; i++)
                {
                    if (angle == aDiag[i])
                    {
                        if (r > rDiag[i])
                        {
                            up = upDiag[i];
                            vp = vpDiag[i];
                        }

                        //No need to continue beyond here
                        break;
                    }
                    else
                    {
                        if (angle < aDiag[i] && angle > aDiag[i + 1])
                        {
                            float rValue = (angle - aDiag[i]) / aDiagDiff[i] * rDiagDiff[i] + rDiag[i];

                            if (r > rValue)
                            {
                                sXY p = StrightLinesCrossPoint(upDiag[i], vpDiag[i],
                                    upDiag[i + 1], vpDiag[i + 1],
                                    0.21052632f, 0.47368422f,
                                    up, vp);
                                up = Convert.ToSingle(Math.Round(p.x, 4));
                                vp = Convert.ToSingle(Math.Round(p.y, 4));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the u' where CalculateDiagram starts a row: the table u' on an exact v' match,
        /// otherwise (Y - vpDiag[i]) * upDiagDiff[i] / vpDiagDiff[i] + upDiagDiff[i] for the first
        /// pair with vpDiag[i] &lt;= Y &lt;= vpDiag[i+1]. The result is raised to 0 if negative,
        /// and 0 is returned when no pair brackets Y. Pixels from the start on are tested with
        /// IsCoorOnDiagram.
        /// </summary>
        private float GetXStart(float Y)
        {
            for (int i = 0; i < vpDiag.Length; i++)
            {
                if (Y == vpDiag[i])
                    return upDiag[i];
                else
                {
                    if (i < vpDiag.Length - 1)
                    {
                        if (Y >= vpDiag[i] && Y <= vpDiag[i + 1])
                        {
                            float retValue = (Y - vpDiag[i]) * upDiagDiff[i] / vpDiagDiff[i] + upDiagDiff[i];

                            if (retValue < 0) { retValue = 0; }


                            return retValue;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Multiplies each channel by 1 + percentage/100, clamps it to 0..255 and truncates it to
        /// an int; e.g. (200, 200, 200) with -5 gives about 190 per channel.
        /// </summary>
        private Color GetColorVariation(Color pColor, float percentage)
        {
            sRGB pValue;

            float Variation = 1 + percentage / 100;

            pValue.Red = pColor.R * Variation;
            if (pValue.Red > 255) { pValue.Red = 255; }
            if (pValue.Red < 0) { pValue.Red = 0; }

            pValue.Green = pColor.G * Variation;
            if (pValue.Green > 255) { pValue.Green = 255; }
            if (pValue.Green < 0) { pValue.Green = 0; }

            pValue.Blue = pColor.B * Variation;
            if (pValue.Blue > 255) { pValue.Blue = 255; }
            if (pValue.Blue < 0) { pValue.Blue = 0; }


            return Color.FromArgb((int)pValue.Red, (int)pValue.Green, (int)pValue.Blue);
        }
        #endregion

        #region "Custom procedures"

        /// <summary>
        /// Gets the values for a specified location on the "Graph" Control.
        /// </summary>
        /// <param name="Up">The X pixel position where to retrieve u' and v'</param>
        /// <param name="Vp">The Y pixel position where to retrieve u' and v'</param>
        private suvp GetCIEUpVp(float Up, float Vp)
        {
            suvp retValue;
            // Inverse of the chart mapping, rounded to 4 decimals. With Graph_Xpos 21, Graph_Width
            // 370 and the full window, x = 206 gives (206 - 21) * 0.7 / 370 = 0.35. A value above
            // 0.7 or below 0 on either axis makes both results -1.
            float upvalue = Convert.ToSingle(Math.Round(GraphData_Upini + (Up - Graph_Xpos) * (GraphData_Upend - GraphData_Upini) / Graph_Width, 4));
            if (upvalue > 0.7) { upvalue = -1; }

            float vpValue = Convert.ToSingle(Math.Round(GraphData_Vpini + (Graph_Height - Vp + Graph_Ypos) * (GraphData_Vpend - GraphData_Vpini) / Graph_Height, 4));
            if (vpValue > 0.7) { vpValue = -1; }

            if (upvalue < 0 || vpValue < 0)
            {
                retValue.up = -1;
                retValue.vp = -1;
            }
            else
            {
                retValue.up = upvalue;
                retValue.vp = vpValue;
            }
            return retValue;
        }

        /// <summary>
        /// Saves the GraphDiagram Bitmap (with cursors) to a file at specified path
        /// </summary>
        /// <param name="PicturePath">The file's destination path, including file's extension</param>
        public void SavePictureAs(string PicturePath)
        {
            // Renders the whole control, child markers and coordinates label included, into a new
            // bitmap of the client size. The file is PNG or JPEG when the extension contains those
            // letters, BMP otherwise. A zero resolution is replaced by 96 dpi.
            Bitmap btCopia = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            if (btCopia.HorizontalResolution == 0 || btCopia.VerticalResolution == 0)
            {
                btCopia.SetResolution(96, 96);
            }
            
            // The bitmap is filled with the chart background before the control is rendered over
            // it.
            using (Graphics gr = Graphics.FromImage(btCopia))
                gr.Clear(vBackColor);

            this.DrawToBitmap(btCopia, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height));
            string extension = Path.GetExtension(PicturePath).ToLower();
            ImageFormat format;
            if (extension.Contains("png"))
            {
                format = ImageFormat.Png;
            }
            else if (extension.Contains("jpg") || extension.Contains("jpeg"))
            {
                format = ImageFormat.Jpeg;
            }
            else
            {
                format = ImageFormat.Bmp;
            }
            btCopia.Save(PicturePath,format);
            btCopia.Dispose();
        }

        /// <summary>
        /// Gets the GraphDiagram Bitmap (with cursors)
        /// </summary>
        public Bitmap GetBitmap()
        {
            // Returns a new rendering of the control; nothing here keeps or disposes it, so the
            // caller owns it.
            Bitmap btCopia = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);            
            this.DrawToBitmap(btCopia, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height));
            return btCopia;
        }

        /// <summary>
        /// Reads the marker index from the label name after its 6-character "Marker" prefix, then
        /// shows that marker's stored u', v' and, if set, its name. The border added here is
        /// removed by HideCoordinatesBox.
        /// </summary>
        private void ShowCoordinatesBox(ref Label l)
        {
            int i;
            if (int.TryParse(l.Name.Substring(6), out i))
            {
                sMarker m = GetMarker(i);

                if (m.Name.Length > 0)
                {
                    lblCoords.Text = "u': " + m.x + Environment.NewLine +"v': " + m.y + Environment.NewLine + "[" + m.Name +"]";
                }
                else
                {
                    lblCoords.Text = "u': " + m.x + Environment.NewLine + "v': " + m.y;
                }
                
                lblCoords.Visible = true;
                lblCoords.BorderStyle = BorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// Hides the static boundary box
        /// </summary>
        public void HideCoordinatesBox()
        {
            lblCoords.BorderStyle = BorderStyle.None;
            lblCoords.Visible = false;
        }

        /// <summary>
        /// Counts the decimals needed to write the fractional part of number, used for axis label
        /// rounding. A log10 step first jumps past the leading zeros, then the loop multiplies by
        /// 10 until no fraction remains at 6-decimal precision. E.g. 0.025: log10(40) floors to 1,
        /// giving 0.25 with decs 1; then 2.5 (2) and 25 (3), so 3 is returned. For 0.1 it returns
        /// 1.
        /// </summary>
        private int CountDecimals(double number)
        {
            int decs = 0;
            double removedInt = (number - Math.Floor(number));
            decs = (int)Math.Floor(Math.Log10(1/removedInt));
            if (decs >= 1) {
                removedInt = removedInt * Math.Pow(10,decs);
            }
            else {
                decs = 0;
            }
            while (Math.Round(removedInt - Math.Floor(removedInt),6) > 0)
            {
                removedInt = removedInt * 10;
                decs++;
            }

            return decs;
        }
        #endregion

        #endregion

        #region "Text Vectors Area"
        /// <summary>
        /// Name, points and visibility of one user polygon. It is a value type, so a List entry
        /// read out is a copy (see EnableVector).
        /// </summary>
        private struct sVectorItem
        {
            public string Name;
            public suvp[] Coordinates;
            public bool Enabled;
        }
        
        /// <summary>
        /// Copies the first n values of both arrays, so n must not exceed either length. The chart
        /// is not repainted here, so the polygon appears on the next RepaintGraph.
        /// </summary>
        public void AddVector(string Name, float[] upCoords, float[] vpCoords, int n, bool Enabled)
        {
            sVectorItem vectItem = new sVectorItem();
            vectItem.Coordinates = new suvp[n];

            vectItem.Name = Name;
            for (int i = 0; i < n; i++)
            {
                vectItem.Coordinates[i].up = upCoords[i];
                vectItem.Coordinates[i].vp = vpCoords[i];
            }
            vectItem.Enabled = Enabled;
            Vectors.Add(vectItem);
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so changes to it show on the next repaint;
        /// an out-of-range index gives an empty array.
        /// </summary>
        public suvp[] GetVector(int Index)
        {
            if (Index < 0 || Index >= Vectors.Count)
                return new suvp[0];

            return Vectors[Index].Coordinates;
        }

        /// <summary>
        /// Clears all polygons and recomposes the image.
        /// </summary>
        public void ClearVectors()
        {
            Vectors.Clear();
            RepaintGraph();
        }

        /// <summary>
        /// The List indexer returns a copy of the struct, so the copy is changed and written back.
        /// The change shows only on the next repaint, which this method does not request.
        /// </summary>
        public void EnableVector(int Index, bool Enabled)
        {
            if (Index < 0 || Index>=Vectors.Count())
                return;

            sVectorItem i = Vectors[Index];
            i.Enabled = Enabled;
            Vectors[Index] = i;
        }

        /// <summary>
        /// Removes the polygon and recomposes; later indices shift down by one.
        /// </summary>
        public void RemoveVector(int Index)
        {
            if (Index < 0 || Index >= Vectors.Count())
                return;

            Vectors.RemoveAt(Index);
            RepaintGraph();
        }

        /// <summary>
        /// Tests whether segment 1-2 meets segment 3-4 by solving P1 + s(P2 - P1) = P3 + t(P4 -
        /// P3): res is s and tST is t, and both must lie in 0..1. For parallel segments the zero
        /// divisor gives an infinite or NaN float, which fails the range test. E.g. (0,0)-(2,2)
        /// against (0,2)-(2,0) gives s = t = 0.5, so true.
        /// </summary>
        private bool CheckSegmentsIntersect(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            float d = (x2 - x1);
            float d2 = (x4 - x3);
            float c = (x3 - x1);
            float d3 = (y2 - y1);
            float d4 = (y4 - y3);
            float c2 = (y3 - y1);

            d = (x2 - x1);
            d2 = (x4 - x3);
            c = (x3 - x1);
            d3 = (y2 - y1);
            d4 = (y4 - y3);
            c2 = (y3 - y1);

            float tST;

            if (d != 0)
            {
                tST = ((c2 - c * d3 / d) / (d2 * d3 / d - d4));
            }
            else
            {
                tST = -c / d2;
            }

            float res = (c2 * d2 - d4 * c) / (d3 * d2 - d4 * d);

            if ((res >= 0 && res <= 1 && tST >= 0 && tST <= 1))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts how many edges of each polygon the segment from the origin (0,0) to (x, y)
        /// crosses, closing the polygon unless its last point equals its first. Returns the name of
        /// the first polygon crossed exactly once, otherwise an empty string. One crossing puts the
        /// point and the origin on opposite sides of that boundary.
        /// </summary>
        public string GetVectorAreaFromCoordinate(float x,float y)
        {
            for (int k = 0; k < Vectors.Count(); k++)
            {
                int cnt = 0;
                int i;
                for (i = 0; i < Vectors[k].Coordinates.Length - 1; i++)
                {
                    if (CheckSegmentsIntersect(Vectors[k].Coordinates[i].up, Vectors[k].Coordinates[i].vp, Vectors[k].Coordinates[i + 1].up, Vectors[k].Coordinates[i + 1].vp, (float)0, (float)0, x, y))
                        cnt++;
                }
                if (Vectors[k].Coordinates[i].up != Vectors[k].Coordinates[0].up || Vectors[k].Coordinates[i].vp != Vectors[k].Coordinates[0].vp)
                {
                    if (CheckSegmentsIntersect(Vectors[k].Coordinates[i].up, Vectors[k].Coordinates[i].vp, Vectors[k].Coordinates[0].up, Vectors[k].Coordinates[0].vp, (float)0, (float)0, x, y))
                        cnt++;
                }

                if (cnt == 1)
                {
                    return Vectors[k].Name;
                }
            }

            return "";
        }
        #endregion

        #region "Gamut procedures"

        /// <summary>
        /// Rejects the whole call if any value is outside 0..0.9; otherwise stores the three
        /// vertices, enables the triangle and recomposes.
        /// </summary>
        public void SetGamut(float up1,float vp1,float up2,float vp2,float up3,float vp3)
        {
            if (up1 < 0 || up1 > 0.9)
                return;
            if (vp1 < 0 || vp1 > 0.9)
                return;

            if (up2 < 0 || up2 > 0.9)
                return;
            if (vp2 < 0 || vp2 > 0.9)
                return;

            if (up3 < 0 || up3 > 0.9)
                return;
            if (vp3 < 0 || vp3 > 0.9)
                return;

            Gamut_Coordinates[0].up = up1;
            Gamut_Coordinates[0].vp = vp1;
            Gamut_Coordinates[1].up = up2;
            Gamut_Coordinates[1].vp = vp2;
            Gamut_Coordinates[2].up = up3;
            Gamut_Coordinates[2].vp = vp3;

            vGamutEnabled = true;
            RepaintGraph();
        }
        #endregion

        #region "Image transparency"
        /// <summary>
        /// Writes every source pixel's colour into the destination with a fixed alpha. The loops
        /// cover the source size, so the destination must be at least that large. A null
        /// destination is replaced by a new bitmap of the source size, which the caller receives
        /// through ref. Both bitmaps stay locked while pixels are copied.
        /// </summary>
        private void CopyAlpha(ref Bitmap ImgDest, ref Bitmap ImgSource,int Opacity)
        {
            if (ImgDest == null)
            {
                ImgDest = new Bitmap(ImgSource.Width, ImgSource.Height);
            }
            Color px;
            clsLockBitmap bmpDest = new clsLockBitmap(ImgDest);
            clsLockBitmap bmpSrc = new clsLockBitmap(ImgSource);
            bmpDest.LockBits();
            bmpSrc.LockBits();
            for (int x = 0; x < bmpSrc.Width; x++) {
                for (int y = 0; y < bmpSrc.Height; y++)
                {
                    px = bmpSrc.GetPixel(x, y);
                    bmpDest.SetPixel(x, y, Color.FromArgb(Opacity, px.R, px.G, px.B));   
                }
            }
            bmpDest.UnlockBits();
            bmpSrc.UnlockBits();
        }

        /// <summary>
        /// Like CopyAlpha, but pure black mask pixels are skipped and leave the destination pixel
        /// there unchanged.
        /// </summary>
        private void CopyAlphaMasked(ref Bitmap ImgDest, ref Bitmap ImgMask, int Opacity)
        {
            if (ImgDest == null)
            {
                ImgDest = new Bitmap(ImgMask.Width, ImgMask.Height);
            }
            Color px;
            clsLockBitmap bmpDest = new clsLockBitmap(ImgDest);
            clsLockBitmap bmpMask = new clsLockBitmap(ImgMask);
            bmpDest.LockBits();
            bmpMask.LockBits();
            for (int x = 0; x < bmpMask.Width; x++)
            {
                for (int y = 0; y < bmpMask.Height; y++)
                {
                    px = bmpMask.GetPixel(x, y);
                    if (px.R != 0 || px.G != 0 || px.B != 0)
                        bmpDest.SetPixel(x, y, Color.FromArgb(Opacity, px.R, px.G, px.B));
                }
            }
            bmpDest.UnlockBits();
            bmpMask.UnlockBits();
        }
        #endregion

        #region "Measure Tool"
        /// <summary>
        /// The arrow cursor marks measure mode. P2 stays empty until the pointer moves, so the
        /// Paint handler draws nothing yet.
        /// </summary>
        private void Measure_Start(Point StartLocation)
        {
            Measure_Running = true;
            Measure_P1 = StartLocation;
            Measure_P2 = Point.Empty;
            this.Cursor = Cursors.Arrow;
        }

        private void Measure_Stop()
        {
            Measure_Running = false;
            Measure_P1 = Point.Empty;
            Measure_P2 = Point.Empty;
            this.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Converts the pixel offsets to chart units using the current window: du = dx * u'span /
        /// Graph_Width, and dv = -dy * v'span / Graph_Height because screen Y grows downward; d is
        /// their Euclidean length. E.g. in the full view with Graph_Width 400, dx = 100 px gives du
        /// = 0.175.
        /// </summary>
        private string Measure_GetDistanceInfo()
        {
            Point p1 = Measure_P1;
            Point p2 = Measure_P2;

            double d = Math.Sqrt( Math.Pow((p2.X-p1.X) * (GraphData_Upend-GraphData_Upini) / Graph_Width ,2) +
                Math.Pow((p2.Y-p1.Y) * (GraphData_Vpend-GraphData_Vpini) / Graph_Height,2));
            return "d=" + d.ToString("0.0000") + Environment.NewLine +
                "du=" + ((p2.X - p1.X) * (GraphData_Upend - GraphData_Upini) / Graph_Width).ToString("0.0000") + Environment.NewLine +
                "dv=" + ((double)(-1.0 * (double)(p2.Y - p1.Y) * (GraphData_Vpend - GraphData_Vpini) / Graph_Height)).ToString("0.0000");
        }

        /// <summary>
        /// Pixel-to-chart mapping without rounding or limits, so points in the margins give values
        /// outside the window.
        /// </summary>
        private PointF CartesianPoint2CIEPoint(Point p)
        {
            return new PointF(GraphData_Upini + (Convert.ToSingle(p.X) - Graph_Xpos) * (GraphData_Upend - GraphData_Upini) / Graph_Width,
                GraphData_Vpini +   ((Graph_Height + Graph_Ypos) - Convert.ToSingle(p.Y)) * (GraphData_Vpend - GraphData_Vpini) / Graph_Height);
        }
        #endregion

        #region "Zoom-custom functions"

        /// <summary>
        /// Restores the full 0..0.7 window on both axes and rebuilds the base layer for it.
        /// </summary>
        public void ZoomOut()
        {
            Zoom_ScaleFactor = 1;
            GraphData_Upini = 0;
            GraphData_Upend = 0.7f;
            GraphData_Vpini = 0;
            GraphData_Vpend = 0.7f;

            flagRedrawbmpDiagram = true;
            RepaintGraph();
        }

        public bool IsZoomed()
        {
            return (Zoom_ScaleFactor < 1);
        }

        /// <summary>
        /// Sets the new zoom region of the diagram, and redraws the control
        /// </summary>
        /// <param name="ZoomRectangle">The rectangle to zoom to</param>
        /// <returns></returns>
        public bool SetZoom(RectangleF ZoomRectangle)
        {
            //Make sure NEVER to set a limit value out diagram value boundaries

            //GetStartX aka upstart
            float GraphX1; //X axis Start value
            float GraphY1; //Y axis Start value
            float GraphX2;
            float GraphY2;
            #region "Set X axis values"
            // A negative width or height is normalised so X1/Y1 are the lower bounds; e.g. X 0.4
            // with width -0.2 gives 0.2..0.4.
            if (ZoomRectangle.Width > 0)
            {
                GraphX1 = ZoomRectangle.X;
                GraphX2 = ZoomRectangle.X + ZoomRectangle.Width;
            }
            else
            {
                GraphX1 = ZoomRectangle.X + ZoomRectangle.Width;
                GraphX2 = ZoomRectangle.X;
            }
            #endregion
            #region "Set Y axis values"
            if (ZoomRectangle.Height > 0)
            {
                GraphY1 = ZoomRectangle.Y;
                GraphY2 = ZoomRectangle.Y + ZoomRectangle.Height;
            }
            else
            {
                GraphY1 = ZoomRectangle.Y + ZoomRectangle.Height;
                GraphY2 = ZoomRectangle.Y;
            }
            #endregion

            //House conditions
            if (GraphX1 < 0 || GraphX2 < 0 || GraphX1 > 0.7 || GraphX2 > 0.7 || GraphX2 == GraphX1 || GraphY1 < 0 || GraphY2 < 0 || GraphY1 > 0.7 || GraphY2 > 0.7 || GraphY1 == GraphY2)
            {
                // Windows outside 0..0.7 or with zero extent are refused, and the view is left
                // unchanged.
                return false;
            }

            //Set variables now!
            GraphData_Upini = GraphX1;
            GraphData_Upend = GraphX2;
            GraphData_Vpini = GraphY1;
            GraphData_Vpend = GraphY2;
            // The scale factor comes from the u' span only; e.g. a rectangle 0.2 wide gives 0.2 /
            // 0.7 ≈ 0.286, whatever its v' span.
            Zoom_ScaleFactor = (GraphData_Upend - GraphData_Upini) / 0.7f;


            //True repaint and return true
            flagRedrawbmpDiagram = true;
            RepaintGraph();
            return true;
        }
        #endregion

        #region "Public Properties"

        /// <summary>
        /// The colour and font setters rebuild the base layer before recomposing. The Show setters
        /// below only recompose the overlays.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                vBackColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
            get { return vBackColor; }
        }

        public override Color ForeColor
        {
            set              
            {
                vForeColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
            get { return vForeColor; }
        }

        public Color GridColor
        {
            set
            {
                vGridColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
            get { return vGridColor; }
        }

        public Color PlanckianLocusColor
        {
            set
            {
                vPlanckianLocusColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
            get { return vPlanckianLocusColor; }
        }

        /// <summary>
        /// The font sets the label margins, so a change moves the whole plot rectangle and requires
        /// the base rebuild.
        /// </summary>
        public Font TextFont
        {
            set
            {
                vTextFont = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }

            get { return vTextFont; }
        }

        /// <summary>
        /// The overlay toggles recompose the image without rebuilding the base layer.
        /// </summary>
        public bool ShowWavelengths
        {
            set
            {
                vShowWavelengths = value;
                RepaintGraph();
            }
            get { return vShowWavelengths; }
        }

        public bool ShowEdges
        {
            set
            {
                vShowEdges = value;
                RepaintGraph();
            }
            get { return vShowEdges; }
        }

        public bool ShowPlanckianLocus
        {
            set
            {
                vShowPlanckianLocus = value;
                RepaintGraph();
            }
            get { return vShowPlanckianLocus; }
        }

        public bool ShowVectors
        {
            set
            {
                vShowVectors = value;
                RepaintGraph();
            }
            get { return vShowVectors; }
        }

        public bool ShowGrid
        {
            set
            {
                vShowGrid = value;
                RepaintGraph();
            }
            get { return vShowGrid; }
        }
        /// <summary>
        /// Affects only markers added or edited afterwards; stored positions are not clamped again.
        /// </summary>
        public bool LimitCoordinates
        {
            set
            {
                vLimitCoordinates = value;
                RepaintGraph();
            }
            get { return vLimitCoordinates; }
        }

        /// <summary>
        /// Values from the last mouse press or release; -1 when that point was outside 0..0.7.
        /// </summary>
        public float Currentup
        {
            get
            {
                return vCurrentupvp.up;
            }
        }

        public float Currentvp
        {
            get
            {
                return vCurrentupvp.vp;
            }
        }

        public int MarkersCount
        {
            get
            {
                return Markers_Count;
            }
        }

        public int VectorsCount
        {
            get
            {
                return Vectors.Count();
            }
        }
        /// <summary>
        /// Switching the crosshair also shows or hides the coordinates label. When switching off,
        /// an existing crosshair position is dropped first.
        /// </summary>
        public bool ShowReferenceLines
        {
            set
            {
                if (value != ReferenceLines_Enabled)
                {
                    lblCoords.Visible = value;
                    if (ReferenceLines_Enabled)
                    {
                        ClearReferenceLines();
                    }
                    ReferenceLines_Enabled = value;
                    this.Invalidate();
                }
            }
            get { return ReferenceLines_Enabled; }
        }

        /// <summary>
        /// Repaints only on a change; the stored triangle is kept while hidden.
        /// </summary>
        public bool GamutEnabled
        {
            set
            {
                if (value != vGamutEnabled)
                {
                    vGamutEnabled = value;
                    RepaintGraph();
                }
            }
            get { return vGamutEnabled; }
        }
        /// <summary>
        /// Set by the host application; a left click while it is true starts or uses the
        /// measurement tool instead of a zoom drag.
        /// </summary>
        public bool ControlKeyPressed {
            set
            {
                fControlKey = value;
            }
            get
            {
                return fControlKey;
            }
        }
        #endregion

        #region "Types"
        public enum eBorderStyle
        {
            None = 0,
            Solid = 1,
            
        }
        /// <summary>
        /// Corner of the plot where RepositionCoordinatesBox puts lblCoords; MouseMove flips it
        /// when the pointer reaches the label.
        /// </summary>
        public enum eLegendPosition
        {
            LEFT = 0,
            RIGHT = 1
        }

        /// <summary>
        /// Stored state of one marker in chart units, returned by value from GetMarker.
        /// </summary>
        public struct sMarker
        {
            public float x;
            public float y;
            public bool Enabled;
            public string Name;
        }

        /// <summary>
        /// Float channels, so uvpToRGB can return negative or unscaled values before the caller
        /// clamps them and NormalizeRGB scales them.
        /// </summary>
        public struct sRGB
        {
            public float Red;
            public float Green;
            public float Blue;
        }

        /// <summary>
        /// A u'v' pair; GetCIEUpVp sets both values to -1 for a point outside 0..0.7.
        /// </summary>
        public struct suvp
        {
            public float up;
            public float vp;
        }
        #endregion
    }
}
