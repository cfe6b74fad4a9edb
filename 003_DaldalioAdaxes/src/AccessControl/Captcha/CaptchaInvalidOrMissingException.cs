using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.AccessControl.Captcha
{
    /// <summary>
    /// Represents VerifyCaptchaException that throws by Adm API server.
    /// </summary>
    [Serializable]
    public class CaptchaInvalidOrMissingException : Exception
    {
        /// <summary>
        /// This key is shared by GetObjectData and the deserializing constructor. Renaming it
        /// breaks reading data that was serialized earlier.
        /// </summary>
        private const string fieldNamePuzzle = "Puzzle";

        #region Public properties

        /// <summary>
        /// Source puzzle.
        /// </summary>
        public CaptchaPuzzle Puzzle { get; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="CaptchaInvalidOrMissingException"/> class.</summary>
        /// <param name="puzzle">Source captcha puzzle.</param>
        public CaptchaInvalidOrMissingException(CaptchaPuzzle puzzle)
        {
            // A puzzle is required, so an exception built through this constructor always carries
            // one.
            Utils.ExceptionHelper.ThrowIfNull(puzzle, nameof(puzzle));
            Puzzle = puzzle;
        }

        /// <summary>Initializes a new instance of the <see cref="CaptchaInvalidOrMissingException"/> class
        /// with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the
        /// serialized object data about the exception being thrown.</param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination .
        /// </param>
        protected CaptchaInvalidOrMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The puzzle is read under the same key it was written with, so CaptchaPuzzle must
            // stay serializable.
            Puzzle = (CaptchaPuzzle)info.GetValue(fieldNamePuzzle, typeof(CaptchaPuzzle));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/>
        /// with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination .
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Utils.ExceptionHelper.ThrowIfNull(info, nameof(info));

            base.GetObjectData(info, context);
            // Only the Puzzle is added after the base exception data is written.
            info.AddValue(fieldNamePuzzle, Puzzle);
        }

        #endregion
    }
}
